/*
 * Groups a toggle with a text label into one serializable entry, so both can be assigned together
 * as a unit in the Unity inspector.
 */
using UnityEngine;
using UnityEngine.UI;

using OBRANOR.Mobile.API.Lite.Services.License;

using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.RalsaBex;
using SysaTix.Core.Sceen;
using SysaTix.Core.Sound;
using SysaTix.Core.Language;
using SysaTix.Content.Popup;
using static SysaTix.Core.Sceen.SceneControl;


namespace SysaTix.Content.OrderList
{
    [System.Serializable]
    public class ListTapInfo
    {
        public Toggle toggleTap;
        public Text textItemCount;
    }
}
