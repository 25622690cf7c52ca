/*
 * Localizes a Text component once in Start, using i18nKey when it is set and otherwise using the
 * Text's own content as the key; the enabled toggle afterwards leaves enabled as it was.
 */
using UnityEngine;
using UnityEngine.UI;


public class I18nText : MonoBehaviour {
    public string i18nKey;

    Text self;

    string showText;

    void Awake() {
        self = GetComponent<Text>();
    }



    void Start() {
        if (i18nKey != null && i18nKey.Length > 0) {
            self.text = LanguageIniter.getI18nText(i18nKey);
        } else {
            self.text = LanguageIniter.getI18nText(self.text);
        }
        bool wasEnabled = self.enabled;
        self.enabled = false;
        self.enabled = true;
        self.enabled = wasEnabled;
    }
}
