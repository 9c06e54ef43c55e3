// The languages panel: one ChangeLanguageTrigger button a supported language, named after it, labelled in its own language.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class SceneLanguages
    {
        public static void Build(Transform canvas)
        {
            // Find looks only at the canvas's direct children and returns null if none has this
            // name. The panel must already exist here: ScenePanels.Build runs Options, which
            // creates LanguagesPanel through P, before it calls this method.
            var panel = canvas.Find("LanguagesPanel");
            panel.gameObject.AddComponent<LanguagePanelAutoSelect>();
            // The buttons come in the order of supportedLanguages, which SceneMain.Build sets to
            // English, French, Arabic, so the panel shows three buttons in that order.
            foreach (SystemLanguage language in Object.FindObjectOfType<LocalizationController>().supportedLanguages)
            {
                var button = Kit.Btn(panel, language.ToString(), null);
                button.gameObject.AddComponent<ChangeLanguageTrigger>().language = language;
                // Each label is pinned to its button's language rather than the current one, so
                // the same LANGUAGE_NAME key gives every button a different text.
                var label = Kit.Label(button.transform, "Label").gameObject.AddComponent<LanguageUIText>();
                label.language = language;
                label.key = "LANGUAGE_NAME";
                label.automaticUpdate = true;
            }
        }
    }
}
