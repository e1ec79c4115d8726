/*
 * Stores typed options in PlayerPrefs. GetValueOrDefault picks the getter from the type of the
 * default value, and Save picks the setter from the type of the value, so bools are kept as 0/1
 * ints. The activation flag and a per-promo shown flag are built on these two methods.
 */
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.LocalStorage
{
    /// <summary> Typed options kept in PlayerPrefs. </summary>
    public abstract class OptionsProviderBase
    {
        private const string IsActivatedName = "IsActivated";
        private const string PromoShownPrefix = "PromoShown_";

        public bool IsActivated
        {
            get { return (bool)GetValueOrDefault(IsActivatedName, false); }
            set { Save(IsActivatedName, value); }
        }

        public bool IsPromoShown(string promo)
        {
            return (bool)GetValueOrDefault(PromoShownPrefix + promo, false);
        }

        public void MarkPromoAsShown(string promo)
        {
            Save(PromoShownPrefix + promo, true);
        }

        protected object GetValueOrDefault(string key, object defaultValue)
        {
            if (!PlayerPrefs.HasKey(key))
            {
                return defaultValue;
            }
            // The type of the default decides how the key is read, so each key has to be read with
            // the type it was saved with.
            if (defaultValue is bool)
            {
                return PlayerPrefs.GetInt(key, 0) != 0;
            }
            if (defaultValue is int)
            {
                return PlayerPrefs.GetInt(key, (int)defaultValue);
            }
            // Defaults other than bool and int must be strings or null, because of this cast.
            return PlayerPrefs.GetString(key, (string)defaultValue);
        }

        protected void Save(string key, object value)
        {
            if (value is bool)
            {
                PlayerPrefs.SetInt(key, (bool)value ? 1 : 0);
            }
            else if (value is int)
            {
                PlayerPrefs.SetInt(key, (int)value);
            }
            else
            {
                PlayerPrefs.SetString(key, (string)value);
            }
            // Writes PlayerPrefs to disk on every save, so a flag persists even if the app exits
            // before PlayerPrefs saves on its own.
            PlayerPrefs.Save();
        }
    }
}
