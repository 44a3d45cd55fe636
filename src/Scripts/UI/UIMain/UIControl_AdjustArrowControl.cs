/*
 * Drives the adjustment arrows drawn over the top, front and side CT views. Each view's arrow and
 * guide line are scaled by a rate taken from the CT pixel spacing, then rotated, labelled with a
 * one-decimal degree value and shown or hidden on request. The side view has two arrow objects,
 * and CTMgrInstance.IsSideCTFlip decides which one is active. Both side arrows always get the same
 * rotation, scale and text, so switching between them shows the same state. Initialize must run
 * first, because it finds the scene objects the other methods use. Pressing and releasing any
 * arrow button switches SurgeryControl's free-move mode on and off and clears or restores the
 * implant color code.
 */
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.Sound;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SysaTix.Content.Project.UI
{
    public class UIControl_AdjustArrowControl : MonoBehaviour
    {
        /// <summary>
        /// Groups one view's arrow RectTransform, its degree label and the buttons pressed on it;
        /// serialized so all three are assigned in the Inspector.
        /// </summary>
        [Serializable]
        public class AdjustValue
        {
            [SerializeField]
            public RectTransform transform;
            [SerializeField]
            public Text degree;
            [SerializeField]
            public Button[] buttons;
        }

        /// <summary>
        /// Found in Initialize and null until it runs; the side-view branches below read
        /// CTMgrInstance.IsSideCTFlip.
        /// </summary>
        private SurgeryControl SurgeryCtrlInstance;
        private CTSectionManager CTMgrInstance;
        private ImplantManager ImplantMgrInstance;
        private UIControl UICtrlMainInstance;

        [SerializeField]
        private GameObject guideLineTop;
        [SerializeField]
        private GameObject guideLineFront;
        [SerializeField]
        private GameObject guideLineSide;
        [SerializeField]
        private AdjustValue arrowTop;
        [SerializeField]
        private AdjustValue arrowFront;
        [SerializeField]
        private AdjustValue arrowSide;
        /// <summary>
        /// Mirrored side arrow, shown in place of arrowSide while the side CT is flipped; every
        /// side-view method updates both objects together.
        /// </summary>
        [SerializeField]
        private AdjustValue arrowSideFlip;

        public void Initialize()
        {
            SurgeryCtrlInstance = FindObjectOfType<SurgeryControl>();
            ImplantMgrInstance = FindObjectOfType<ImplantManager>();
            CTMgrInstance = FindObjectOfType<CTSectionManager>();
            UICtrlMainInstance = GetComponent<UIControl>();
            // InitAdjustArrowDegree reads FileManager.Instance.CTDataHeadInfo, so the CT header
            // must be loaded before Initialize is called.
            InitAdjustArrowDegree(ViewKind.TOP);
            InitAdjustArrowDegree(ViewKind.FRONT);
            InitAdjustArrowDegree(ViewKind.SIDE);
            // The flipped arrow starts hidden whatever the flip state is; SetAdjustArrowVisible or
            // SetAdjustArrowSideViewFlip later decides which side arrow shows.
            arrowSideFlip.transform.gameObject.SetActive(false);
        }

        /// <summary>
        /// Adds PointerDown and PointerUp handlers to every button of all four arrows; item is
        /// declared inside each loop, so each lambda captures its own button rather than a shared
        /// variable.
        /// </summary>
        public void AddAdjustArrowControlEvent()
        {
            for (int i = 0; i < arrowTop.buttons.Length; i++)
            {
                Button item = arrowTop.buttons[i];
                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerDown,
                    (_) => OnEventControlButton(true, item));
                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerUp,
                    (_) => OnEventControlButton(false, item));
            }

            for (int i = 0; i < arrowFront.buttons.Length; i++)
            {
                Button item = arrowFront.buttons[i];
                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerDown,
                    (_) => OnEventControlButton(true, item));
                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerUp,
                    (_) => OnEventControlButton(false, item));
            }

            for (int i = 0; i < arrowSide.buttons.Length; i++)
            {
                Button item = arrowSide.buttons[i];
                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerDown,
                    (_) => OnEventControlButton(true, item));
                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerUp,
                    (_) => OnEventControlButton(false, item));
            }

            for (int i = 0; i < arrowSideFlip.buttons.Length; i++)
            {
                Button item = arrowSideFlip.buttons[i];
                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerDown,
                    (_) => OnEventControlButton(true, item));
                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerUp,
                    (_) => OnEventControlButton(false, item));
            }
        }

        /// <summary>
        /// Strips the event triggers from every arrow button; destroyed or unassigned entries
        /// compare equal to null in Unity and are skipped.
        /// </summary>
        public void RemoveAdjustArrowControlEvent()
        {
            for (int i = 0; i < arrowTop.buttons.Length; i++)
            {
                Button item = arrowTop.buttons[i];
                if (item == null)
                    continue;

                EventTriggerEX.Remove(item.gameObject);
            }

            for (int i = 0; i < arrowFront.buttons.Length; i++)
            {
                Button item = arrowFront.buttons[i];
                if (item == null)
                    continue;

                EventTriggerEX.Remove(item.gameObject);
            }

            for (int i = 0; i < arrowSide.buttons.Length; i++)
            {
                Button item = arrowSide.buttons[i];
                if (item == null)
                    continue;

                EventTriggerEX.Remove(item.gameObject);
            }

            for (int i = 0; i < arrowSideFlip.buttons.Length; i++)
            {
                Button item = arrowSideFlip.buttons[i];
                if (item == null)
                    continue;

                EventTriggerEX.Remove(item.gameObject);
            }
        }

        /// <summary>
        /// Rotates the arrow about Z only; on the side view Y is also set to 180 while the CT is
        /// flipped, e.g. fRotation 30 with flip gives Euler(0, 180, 30). Kinds other than these
        /// three are ignored.
        /// </summary>
        public void SetAdjustArrowRotation(ViewKind kind, float fRotation)
        {
            switch (kind)
            {
                case ViewKind.TOP:
                    {
                        Quaternion q = Quaternion.Euler(0, 0, fRotation);
                        arrowTop.transform.localRotation = q;
                    }
                    break;

                case ViewKind.SIDE:
                    {
                        // Both side arrows get the same rotation, so the inactive one is already
                        // correct when the flip changes.
                        Quaternion q = Quaternion.Euler(0, CTMgrInstance.IsSideCTFlip ? 180 : 0, fRotation);
                        arrowSide.transform.localRotation = q;
                        arrowSideFlip.transform.localRotation = q;
                    }
                    break;

                case ViewKind.FRONT:
                    {
                        Quaternion q = Quaternion.Euler(0, 0, fRotation);
                        arrowFront.transform.localRotation = q;
                    }
                    break;
            }
        }

        /// <summary>
        /// The guide line follows isVisible directly, while on the side view at most one of the two
        /// arrows is active: arrowSide when not flipped, arrowSideFlip when flipped, neither when
        /// isVisible is false.
        /// </summary>
        public void SetAdjustArrowVisible(ViewKind kind, bool isVisible)
        {
            switch (kind)
            {
                case ViewKind.TOP:
                    {
                        guideLineTop.SetActive(isVisible);
                        arrowTop.transform.gameObject.SetActive(isVisible);
                    }
                    break;

                case ViewKind.SIDE:
                    {
                        guideLineSide.SetActive(isVisible);
                        arrowSide.transform.gameObject.SetActive(isVisible && (CTMgrInstance.IsSideCTFlip == false));
                        arrowSideFlip.transform.gameObject.SetActive(isVisible && CTMgrInstance.IsSideCTFlip);
                    }
                    break;

                case ViewKind.FRONT:
                    {
                        guideLineFront.SetActive(isVisible);
                        arrowFront.transform.gameObject.SetActive(isVisible);
                    }
                    break;
            }
        }

        public void SetAdjustArrowButtonsVisible(ViewKind kind, bool isVisible)
        {
        }

        /// <summary>
        /// Keeps the current Z angle of arrowSide and rebuilds the rotation with Y at 0 or 180.
        /// eulerAngles returns Z in the range 0 to 360, so -30 comes back as 330, which is the same
        /// rotation.
        /// </summary>
        public void SetAdjustArrowSideViewFlip(bool isFlip)
        {
            Vector3 vOriginalAngle = arrowSide.transform.localRotation.eulerAngles;
            Quaternion q = Quaternion.Euler(0, isFlip ? 180 : 0, vOriginalAngle.z);
            arrowSide.transform.localRotation = q;
            arrowSideFlip.transform.localRotation = q;

            // Unlike SetAdjustArrowVisible, this activates one side arrow without checking the
            // current visibility.
            arrowSide.transform.gameObject.SetActive(isFlip == false);
            arrowSideFlip.transform.gameObject.SetActive(isFlip);
        }

        /// <summary>
        /// Scales each guide line and arrow uniformly by the rate derived from the CT pixel
        /// spacing. It then clears the degree label until SetAdjustArrowDegree writes a value.
        /// </summary>
        public void InitAdjustArrowDegree(ViewKind kind)
        {
            float fUnitToImageUnitRate = ConvertUnitEX.GetPixelRate(FileManager.Instance.CTDataHeadInfo.pixelSpacing);
            switch (kind)
            {
                case ViewKind.TOP:
                    {
                        guideLineTop.transform.localScale = Vector3.one * fUnitToImageUnitRate;
                        arrowTop.transform.localScale = Vector3.one * fUnitToImageUnitRate;
                        arrowTop.degree.text = string.Empty;
                    }
                    break;

                case ViewKind.SIDE:
                    {
                        guideLineSide.transform.localScale = Vector3.one * fUnitToImageUnitRate;
                        arrowSide.transform.localScale = Vector3.one * fUnitToImageUnitRate;
                        arrowSide.degree.text = string.Empty;

                        arrowSideFlip.transform.localScale = Vector3.one * fUnitToImageUnitRate;
                        arrowSideFlip.degree.text = string.Empty;
                    }
                    break;

                case ViewKind.FRONT:
                    {
                        guideLineFront.transform.localScale = Vector3.one * fUnitToImageUnitRate;
                        arrowFront.transform.localScale = Vector3.one * fUnitToImageUnitRate;
                        arrowFront.degree.text = string.Empty;
                    }
                    break;
            }
        }

        /// <summary>
        /// Formats with one decimal place plus a degree sign, e.g. 12.34 becomes "12.3˚". The "F1"
        /// format uses the current culture's decimal separator.
        /// </summary>
        public void SetAdjustArrowDegree(ViewKind kind, float fDegree)
        {
            switch (kind)
            {
                case ViewKind.TOP:
                    {
                        arrowTop.degree.text = fDegree.ToString("F1") + "˚";
                    }
                    break;

                case ViewKind.SIDE:
                    {
                        arrowSide.degree.text = fDegree.ToString("F1") + "˚";
                        // Both side labels are written so that a later flip shows the same text.
                        arrowSideFlip.degree.text = fDegree.ToString("F1") + "˚";
                    }
                    break;

                case ViewKind.FRONT:
                    {
                        arrowFront.degree.text = fDegree.ToString("F1") + "˚";
                    }
                    break;
            }
        }

        /// <summary>
        /// Ignored until the main UI reports LoadingDone, and for buttons with an empty name. The
        /// click sound plays on both press and release. The free-move mode is set to the pressed
        /// state, so holding a button keeps it on until PointerUp.
        /// </summary>
        void OnEventControlButton(bool isDown, Button btnObject)
        {
            if (UICtrlMainInstance.LoadingDone == false)
                return;

            if (string.IsNullOrEmpty(btnObject.name))
                return;

            SoundManager.Instance.PlayOneShotClick();
            SurgeryCtrlInstance.SetFreeMoveButton(isDown);

            if (isDown)
            {
                // Pressing clears the implant color code for the duration of the drag; releasing
                // restores it with ResetImplantColorCode.
                ImplantMgrInstance.ClearImplantColorCode();
            }
            else
            {
                ImplantMgrInstance.ResetImplantColorCode();
            }
        }
    }
}
