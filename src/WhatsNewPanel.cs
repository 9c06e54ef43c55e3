/*
 * Every frame, builds a two-character key from the first and third characters of the major version
 * string, so "X.Y" gives "XY". It uses that key to load the matching localized text and the sprite
 * from Resources, and the version string needs at least three characters.
 */
using MTools;
using UnityEngine;
using UnityEngine.UI;

public class WhatsNewPanel : SingletonMono<WhatsNewPanel> {

    public Image image;
    public LocalizedUIText text;

    public void Update() {
        string version = ConfigurationController.majorVersion();
        string top_number = version[0].ToString() + version[2];
        text.UpdateWithKey("whats_new_" + top_number);
        image.sprite = Resources.Load<Sprite>("whatsnew/v" + top_number + "_WhatsNew");
    }
}
