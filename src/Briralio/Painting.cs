using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace Briralio
{
    public class Painting : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer spriteRenderer;

        private const int PIXELS_PER_UNIT = 52;

        private void Start()
        {
            string path = Path.Combine(Application.streamingAssetsPath, "Paintings");
            DirectoryInfo info = new DirectoryInfo(path);
            FileInfo[] fileInfo = info.GetFiles("*.png");
            if (fileInfo.Length == 0)
            {
                return;
            }
            // The integer Random.Range excludes its maximum, so the index stays within 0 to Length
            // - 1.
            int index = Random.Range(0, fileInfo.Length);
            // FullName is already absolute, and Path.Combine returns its second argument when that
            // argument is rooted, so the file's full path is what gets passed.
            StartCoroutine(LoadSprite(Path.Combine(path, fileInfo[index].FullName)));
        }


        public IEnumerator LoadSprite(string absoluteImagePath) {
            string localFilePath = "file://" + absoluteImagePath;
            WWW localFile = new WWW(localFilePath);
            yield return localFile;
            Texture texture = new Texture2D(localFile.texture.width, localFile.texture.height, TextureFormat.RGBA32, false);
            texture.filterMode = FilterMode.Point;
            localFile.LoadImageIntoTexture((Texture2D)texture);
            // At 52 pixels per unit, a 104 by 52 image spans 2 by 1 world units around its center.
            Sprite sprite = Sprite.Create(texture as Texture2D, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, PIXELS_PER_UNIT);
            if (sprite)
            {
                spriteRenderer.sprite = sprite;
            }
        }
    }
}
