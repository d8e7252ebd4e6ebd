/*
 * Stores a colour as hue, saturation, value and alpha, each meant to lie in 0 to 1, and converts
 * it to and from Unity's RGB Color. FromColor and ToColor do the conversions, and the Color
 * constructor and instance ToColor delegate to them. Lerp blends two such colours along the
 * shorter way round the hue circle. Hue is a fraction of a full turn, so the methods scale it by
 * 360 degrees internally.
 */
using UnityEngine;

[System.Serializable]
public struct HSVColor {

    /// <summary>
    /// A float, [0,1].
    /// </summary>
    [Range(0, 1)]
    public float hue01;

    /// <summary>
    /// A float, [0,1].
    /// </summary>
    [Range(0, 1)]
    public float saturation01;

    /// <summary>
    /// A float, [0,1].
    /// </summary>
    [Range(0, 1)]
    public float value01;

    [Range(0, 1)]
    public float alpha01;

    public HSVColor(float h, float s, float v, float a) {
        this.hue01 = h;
        this.saturation01 = s;
        this.value01 = v;
        this.alpha01 = a;
    }

    public HSVColor(float h, float s, float v) {
        this.hue01 = h;
        this.saturation01 = s;
        this.value01 = v;
        alpha01 = 1;
    }

    public HSVColor(Color col) {
        HSVColor temp = FromColor(col);
        this.hue01 = temp.hue01;
        this.saturation01 = temp.saturation01;
        this.value01 = temp.value01;
        this.alpha01 = temp.alpha01;
    }

    /// <summary>
    /// Return the hue, saturation, and brightness of a colour.
    /// </summary>
    public static HSVColor FromColor(Color color) {
        // Alpha is copied through. For black (max at or below 0), the early return leaves hue,
        // saturation and value all at 0.
        HSVColor ret = new HSVColor(0f, 0f, 0f, color.a);

        float r = color.r;
        float g = color.g;
        float b = color.b;

        float max = Mathf.Max(r, Mathf.Max(g, b));

        if (max <= 0) {
            return ret;
        }

        float min = Mathf.Min(r, Mathf.Min(g, b));
        float dif = max - min;

        // Example: r 1, g 0.5, b 0 gives max 1 from r, and b is not above g, so hue = 0.5 / 1 * 60
        // = 30 degrees, or about 0.083. Saturation is 1 and value is 1. With r 1, g 0, b 0.5
        // instead, hue = -0.5 * 60 + 360 = 330 degrees.
        if (max > min) {
            if (g == max) {
                ret.hue01 = (b - r) / dif * 60f + 120f;
            }
            else if (b == max) {
                ret.hue01 = (r - g) / dif * 60f + 240f;
            }
            else if (b > g) {
                ret.hue01 = (g - b) / dif * 60f + 360f;
            }
            else {
                ret.hue01 = (g - b) / dif * 60f;
            }
            if (ret.hue01 < 0) {
                ret.hue01 = ret.hue01 + 360f;
            }
        }
        else {
            // Greys, with all channels equal, get hue 0 and, since dif is 0, saturation 0.
            ret.hue01 = 0;
        }

        ret.hue01 *= 1f / 360f;
        ret.saturation01 = (dif / max) * 1f;
        ret.value01 = max;

        return ret;
    }

    /// <summary>
    /// Returns a color that corresponds to the given hsb color parameters.
    /// </summary>
    public static Color ToColor(HSVColor hsbColor) {
        float r = hsbColor.value01;
        float g = hsbColor.value01;
        float b = hsbColor.value01;

        if (hsbColor.saturation01 != 0) {
            float max = hsbColor.value01;
            float dif = hsbColor.value01 * hsbColor.saturation01;
            float min = hsbColor.value01 - dif;

            // Each 60 degree sector holds one channel at max and one at min, and ramps the third
            // linearly between them. Example: hue 0.5 with s 1 and v 1 gives h 180, in the fourth
            // branch: r = 0, b = 1, g = -(180 - 240) * 1 / 60 + 0 = 1, which is cyan.
            float h = hsbColor.hue01 * 360f;

            if (h < 60f) {
                r = max;
                g = h * dif / 60f + min;
                b = min;
            }
            else if (h < 120f) {
                r = -(h - 120f) * dif / 60f + min;
                g = max;
                b = min;
            }
            else if (h < 180f) {
                r = min;
                g = max;
                b = (h - 120f) * dif / 60f + min;
            }
            else if (h < 240f) {
                r = min;
                g = -(h - 240f) * dif / 60f + min;
                b = max;
            }
            else if (h < 300f) {
                r = (h - 240f) * dif / 60f + min;
                g = min;
                b = max;
            }
            else if (h <= 360f) {
                r = max;
                g = min;
                b = -(h - 360f) * dif / 60 + min;
            }
            else {
                r = 0;
                g = 0;
                b = 0;
            }
        }

        return new Color(Mathf.Clamp01(r), Mathf.Clamp01(g), Mathf.Clamp01(b), hsbColor.alpha01);
    }

    /// <summary>
    /// Hue need to between [0,1]
    /// </summary>
    public Color ToColor() {
        return ToColor(this);
    }

    public override string ToString() {
        return string.Format("H:{0} S:{1} V:{2}", hue01, saturation01, value01);
    }

    public static HSVColor Lerp(HSVColor a, HSVColor v, float t) {

        float hue;
        float sat;

        // A black colour's hue and saturation carry no meaning, so the other colour's are used
        // unchanged for every t; value and alpha still blend.
        if (a.value01 == 0f) {
            hue = v.hue01;
            sat = v.saturation01;
        }
        else if (v.value01 == 0f) {
            hue = a.hue01;
            sat = a.saturation01;
        }
        else {

            // A grey has no hue either, so only saturation blends here.
            if (a.saturation01 == 0f) {
                hue = v.hue01;
            }
            else if (v.saturation01 == 0f) {
                hue = a.hue01;
            }
            else {

                // LerpAngle takes the shorter arc. Hues 0.9 and 0.1 (324 and 36 degrees) at t 0.5
                // give 324 + 72 * 0.5 = 360, so hue 1.0, which is red like hue 0, rather than
                // cyan.
                float angle = Mathf.LerpAngle(a.hue01 * 360f, v.hue01 * 360f, t);

                // LerpAngle can leave 0 to 360. From 10 to 350 degrees at t 1 it returns -10,
                // which this loop turns into 350.
                while (angle < 0f) {
                    angle += 360f;
                }
                while (angle > 360f) {
                    angle -= 360f;
                }
                hue = angle / 360f;
            }
            sat = Mathf.Lerp(a.saturation01, v.saturation01, t);
        }
        return new HSVColor(hue, sat, Mathf.Lerp(a.value01, v.value01, t), Mathf.Lerp(a.alpha01, v.alpha01, t));
    }
}
