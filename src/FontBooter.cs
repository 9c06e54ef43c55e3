/*
 * Pre-renders the listed glyphs into each font's texture across a range of sizes. Caching runs
 * once at bootstrap and again one frame after each return from pause. Losing focus swaps the
 * AppLostFocus observer for an UnpauseGameNotification one, and returning swaps them back before
 * re-caching, so only one of the two is registered at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FontBooter : MonoBehaviour
{
    [System.Serializable]
    public class CacheFont
    {
        public Font TheFont;
        public string FontGlyphsToCache = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        public int MinSizeToCache = 100;
        public int MaxSizeToCache = 100;
        public bool AlsoCacheBoldStyle;
    }

    public List<CacheFont> FontsToCache;

    public void bootstrap() {
        CacheFonts();

        NotificationServer.instance.addObserver(this.gameObject, "AppLostFocus", applicationLostFocus);
    }

    public void prepareForPause() {

    }

    public void applicationLostFocus() {
        NotificationServer.instance.removeObserver(this.gameObject, "AppLostFocus");
        NotificationServer.instance.addObserver(this.gameObject, "UnpauseGameNotification", appDidReturnFromPause);
    }

    public void appDidReturnFromPause() {
        NotificationServer.instance.addObserver(this.gameObject, "AppLostFocus", applicationLostFocus);
        NotificationServer.instance.removeObserver(this.gameObject, "UnpauseGameNotification");

        AnimationHelper.playOnNextFrame(this, () => {
            CacheFonts();
        });
    }

    void CacheFonts()
    {
        for (int i = 0; i < FontsToCache.Count; i++)
        {
            // Sizes run from MaxSizeToCache down to MinSizeToCache inclusive. With the defaults of
            // 100 and 100 only size 100 is cached, and if the minimum exceeds the maximum nothing
            // is cached.
            for (int j = FontsToCache[i].MaxSizeToCache; j >= FontsToCache[i].MinSizeToCache; j--)
            {
                FontsToCache[i].TheFont.RequestCharactersInTexture(FontsToCache[i].FontGlyphsToCache, j);
                // Bold is cached as a separate style at the same sizes.
                if (FontsToCache[i].AlsoCacheBoldStyle)
                {
                    FontsToCache[i].TheFont.RequestCharactersInTexture(FontsToCache[i].FontGlyphsToCache, j, FontStyle.Bold);
                }
            }
        }
    }
}
