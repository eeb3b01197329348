using System.Collections.Generic;
using System.Globalization;
using PrineFen.Foundation.Serialization;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Texts from the JSON table "Localization/&lt;language&gt;" in Resources (an object of id:
    /// text pairs) for the current culture; an id that no table has is returned as it is.
    /// </summary>
    internal class UnityLocalizationManager : UnityServiceManager, ILocalizationManager
    {
        private const string TablePath = "Localization/";
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();
        private CultureInfo _culture = CultureInfo.CurrentCulture;

        public override string Name { get { return "LocalizationManager"; } }

        /// <summary>Setting the culture reloads the table.</summary>
        public CultureInfo Culture
        {
            get { return _culture; }
            set
            {
                _culture = value;
                Reload();
            }
        }

        public void Reload()
        {
            Clear();
            var table = Resources.Load<TextAsset>(TablePath + _culture.TwoLetterISOLanguageName);
            if (table != null && !string.IsNullOrEmpty(table.text))
            {
                foreach (var node in Json.DeserializeNode(table.text))
                    _texts[node.Name] = node.Value.ToString(string.Empty);
            }
        }

        public void Clear()
        {
            _texts.Clear();
        }

        public string GetText(string textId)
        {
            string text;
            return textId != null && _texts.TryGetValue(textId, out text) ? text : textId;
        }

        public string GetFormattedText(string formattedTextId, params object[] args)
        {
            return string.Format(GetText(formattedTextId), args);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            Reload();
        }
    }
}
