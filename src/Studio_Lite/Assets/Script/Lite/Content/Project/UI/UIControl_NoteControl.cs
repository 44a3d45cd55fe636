/*
 * Shows or hides the project note window, filling the label from the file manager's project note
 * only while the label is still empty; closing deactivates the window at once instead of playing a
 * reverse tween.
 */
using SysaTix.Core.Files;
using SysaTix.Core.GuiTweener;
using UnityEngine;
using UnityEngine.UI;

namespace SysaTix.Content.Project.UI
{
    public class UIControl_NoteControl : MonoBehaviour
    {
        [SerializeField]
        private GuiTween tweenNoteWindow;

        [SerializeField]
        private Text textNote;

        public bool IsNoteOpen => tweenNoteWindow.gameObject.activeInHierarchy;

        public bool IsExistNote => !string.IsNullOrEmpty(FileManager.Instance.GetProjectNote);

        public void SetMenuVisible(bool isVisible)
        {
            // After the first fill, later calls keep the old text even if the stored note changes.
            if (string.IsNullOrEmpty(textNote.text))
            {
                textNote.text = FileManager.Instance.GetProjectNote;
            }

            if (isVisible)
            {
                tweenNoteWindow.PlayForwardAnimation();
            }
            else
            {
                tweenNoteWindow.gameObject.SetActive(false);
            }
        }
    }
}
