/*
 * Builds a vertical list inside a ScrollView content by hand. Each new item is placed ItemHeight
 * below those already there, and the content height grows to fit. RemoveScrollViewItem tears the
 * list down and zeroes the height. SetVerticalScrollPosition turns a pixel offset into the
 * normalized scroll value, going by that same content height.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SysaTix.Core.Defines
{
    /// <summary>
    /// Creates, removes and scrolls to ScrollView items
    /// </summary>
    public static class ScrollViewItemEX
    {
        private const float ItemHeight = 42f;

        public static GameObject CreateScrollViewItem(GameObject prefab, RectTransform content, string name, string label, bool isOn)
        {
            if (prefab == null || content == null)
                return null;

            GameObject item = Object.Instantiate(prefab);
            item.name = name;

            Text text = item.GetComponentInChildren<Text>();
            if (text != null)
                text.text = label;

            Toggle toggle = item.GetComponent<Toggle>();
            if (toggle != null)
            {
                // The group comes from the content, so toggles in one list turn each other off;
                // with no ToggleGroup there, the group is null.
                toggle.group = content.GetComponent<ToggleGroup>();
                toggle.isOn = isOn;
            }

            // stack under the items already there
            float height = ItemHeight * content.childCount;
            Transform itemTrans = item.transform;
            itemTrans.SetParent(content);
            // E.g. with two items already there, the third goes to y = -84 and the content height
            // becomes 126.
            itemTrans.localPosition = new Vector3(0, -height, 0);
            itemTrans.localScale = Vector3.one;

            // grow the content to hold them
            content.sizeDelta = new Vector2(content.sizeDelta.x, ItemHeight + height);

            return item;
        }

        public static void RemoveScrollViewItem(RectTransform content)
        {
            if (content == null)
                return;

            for (int i = 0; i < content.childCount; i++)
            {
                Transform itemTrans = content.GetChild(i);

                Toggle toggle = itemTrans.GetComponent<Toggle>();
                if (toggle != null)
                    toggle.onValueChanged.RemoveAllListeners();

                // Destroy takes effect at the end of the frame, so childCount stays the same
                // through the loop. DetachChildren then empties the content at once, so the next
                // CreateScrollViewItem starts again at height 0.
                Object.Destroy(itemTrans.gameObject);
            }

            content.sizeDelta = new Vector2(content.sizeDelta.x, 0);
            content.DetachChildren();
        }

        public static void SetVerticalScrollPosition(ScrollRect scrollRect, float position)
        {
            if (scrollRect == null || scrollRect.content == null || scrollRect.content.sizeDelta.y <= 0f)
                return;

            // E.g. content 420 high and position -84 give 1 - 84 / 420 = 0.8, with 1 at the top.
            // Abs drops the sign, and the zero-height return above avoids dividing by zero.
            scrollRect.verticalNormalizedPosition = 1f - (Mathf.Abs(position) / scrollRect.content.sizeDelta.y);
        }
    }
}
