/*
 * Looks up localized strings from a LanguageSource asset that is loaded from Resources on first
 * use and cached in a static dictionary keyed by term name. Unknown keys come back unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanguageSource : MonoBehaviour {
    [System.Serializable]
    public class Term {
        public string name;

        public string tw;
        public string cn;
        public string eng;

        public string get(Language l) {
            switch (l) {
                case Language.Taiwan:
                    return tw;
                case Language.CN:
                    return cn;
                case Language.English:
                    return eng;
            }
            // A language with no case here falls back to the term's name.
            return name;
        }
    }

    public enum Language {
        Taiwan, CN, English
    }

    static Dictionary<string, Term> map = new Dictionary<string, Term>();

    public static string get(string key, Language l) {
        if (map.Count <= 0)
            injectMap();
        return map.ContainsKey(key) ? map[key].get(l) : key;
    }


    static void injectMap() {
        LanguageSource ls = Resources.Load<LanguageSource>("I2Languages");
        foreach (LanguageSource.Term t in ls.terms) {
            // Dictionary.Add throws if two terms share a name.
            map.Add(t.name, t);
        }
    }

    public List<Term> terms = new List<Term>();
}
