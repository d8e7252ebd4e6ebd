namespace Briralio
{
    /// <summary>
    /// Pool of damage popups (see PopupProvider_Standard); a popup frees itself when its animation ends.
    /// </summary>
    public class DamagePopupsPool : ComponentPool<UIDamagePopupAnim>
    {
    }
}
