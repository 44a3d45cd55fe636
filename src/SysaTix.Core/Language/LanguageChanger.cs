/*
 * Lets the language system swap the font and the string of the Text component on the same object.
 * The Text is looked up on the first call to any Set method and then cached. LanguageIndex picks
 * an entry in the loaded language data, and FontStyle picks a font in a language's font list.
 */
using UnityEngine;
using UnityEngine.UI;
using SysaTix.Core.Files;

namespace SysaTix.Core.Language
{
    public class LanguageChanger : MonoBehaviour
    {
        /// <summary>
        /// -1 marks an unassigned index: Start only logs it, and SetIndex ignores any value of -1
        /// or less.
        /// </summary>
        [SerializeField]
        private int languageIndex = -1;
        public int LanguageIndex { get => languageIndex; set => languageIndex = value; }

        private Text currentText;
        
        [SerializeField]
        private int fontStyle;
        public int FontStyle { get => fontStyle; set => fontStyle = value; }

        #region Life Cycle
        private void Start()
        {
            if(languageIndex == -1)
            {
                Debug.Log(base.name + " Language Index Not Set.");
            }
        }
        #endregion

        #region Set
        public void SetFont(Font font)
        {
            if (font == null)
                return;

            if(currentText == null)
            {
                currentText = base.transform.GetComponent<Text>();
            }

            currentText.font = font;
        }

        public void SetWord(string word)
        {
            if (string.IsNullOrEmpty(word))
                return;

            if (currentText == null)
            {
                currentText = base.transform.GetComponent<Text>();
            }

            currentText.text = word;
        }

        public void SetIndex(int index)
        {
            if (index <= -1)
                return;

            if (currentText == null)
            {
                currentText = base.transform.GetComponent<Text>();
            }

            // Storing the index first means later language reloads still look up the same entry.
            languageIndex = index;

            currentText.text = FileManager.Instance.GetLanguageData(index);
        }
        #endregion
    }
}
