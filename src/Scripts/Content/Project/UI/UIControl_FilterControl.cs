/*
 * Drives a filter menu made of a dropdown, filled from the surgery controller's shader list with
 * localized names, and a toggle that applies the chosen filter locally through the shader
 * controller. Initialize must run first, because it finds the controllers that the handlers and
 * the range sizing use. AddFilterControlEvent then hooks the listeners and fills the menu, and
 * RemoveFilterControlEvent unhooks them. Every handler returns early until the main UI reports
 * that loading is done. Two range panels are sized from screen width and view rates, and are shown
 * depending on the selected option's text and the toggle state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.Sound;

namespace SysaTix.Content.Project.UI
{
	public class UIControl_FilterControl : MonoBehaviour
	{
		private SurgeryControl SurgeryCtrlInstance;
		private UIControl UICtrlMainInstance;
		private ShaderControl ShaderCtrlInstance;

		[SerializeField] private Dropdown dropdownFilter;
		[SerializeField] private Toggle toggleLocalFilter;
		[SerializeField] private GameObject textLocalFilterDigitalEye;
		[SerializeField] private GameObject textLocalFilterGrayScale;
		[SerializeField] private GameObject panelFilterControl;
		[SerializeField] private RectTransform panelDigitalEyeRange_normal;
		[SerializeField] private RectTransform panelDigitalEyeRange_edit;

		/// <summary>
		/// The dropdown index matches the position in the shader list, since ResetFilterMenu adds
		/// options in list order.
		/// </summary>
		public int GetSelectedFilterIndex => dropdownFilter.value;

		public void Initialize()
		{
			SurgeryCtrlInstance = FindObjectOfType<SurgeryControl>();
			ShaderCtrlInstance = FindObjectOfType<ShaderControl>();
			UICtrlMainInstance = GetComponent<UIControl>();

			InitDigitalEyeRangePosition();
			SetDigitalEyeRangeVisible(false);
		}

		public void ResetFilterMenu()
		{
			// Clearing first keeps repeated calls from adding duplicate entries, and
			// RefreshShownValue updates the caption to fit the new options.
			dropdownFilter.options.Clear();
			var filterList = SurgeryCtrlInstance.GetCTShaderInfos;
			foreach (var filter in filterList)
			{
				var menuName = FileManager.Instance.GetLanguageData(filter.languageIndex);
				dropdownFilter.options.Add(new Dropdown.OptionData(menuName));
			}

			dropdownFilter.RefreshShownValue();
		}

		public void AddFilterControlEvent()
		{
			dropdownFilter.onValueChanged.AddListener((eventData) =>
			{
				OnChangeDropdownEvent(dropdownFilter);
			});
			EventTriggerEX.Add(dropdownFilter.gameObject, EventTriggerType.PointerClick, (eventData) =>
			{
				OnClickDropdownEvent(dropdownFilter);
			});

			ResetFilterMenu();

			textLocalFilterDigitalEye.SetActive(true);
			textLocalFilterGrayScale.SetActive(false);

			toggleLocalFilter.onValueChanged.AddListener((eventData) =>
			{
				OnClickToggleEvent(toggleLocalFilter);
			});
		}

		public void RemoveFilterControlEvent()
		{
			// Unity's null comparison also treats a destroyed dropdown as null here.
			if (dropdownFilter != null)
			{
				dropdownFilter.onValueChanged.RemoveAllListeners();
				EventTriggerEX.Remove(dropdownFilter.gameObject);
			}

			toggleLocalFilter.onValueChanged.RemoveAllListeners();
		}

		public void SetMenuVisible(bool isVisible)
		{
			panelFilterControl.SetActive(isVisible);
		}

		public void LocalFilterOff()
		{
			toggleLocalFilter.isOn = false;
			// Setting isOn raises the toggle listener only when the value actually changes, so
			// this call makes sure the shader is applied with local off even when the toggle was
			// already off.
			ShaderCtrlInstance.ChangeShader(dropdownFilter.value, false);
		}

		public void InitDigitalEyeRangePosition()
		{
			var viewCtrl = FindObjectOfType<ViewControl>();

			// Converts screen pixels into UI units by the ratio of UI height to screen height. For
			// example, with UIHeight 2160 and a screen height of 1080 the scale is 2, so a width
			// of 1920 at rate 0.5 gives 1920 units.
			var scaleY = UICtrlMainInstance.UIHeight / Screen.height;

			var width = Screen.width * viewCtrl.GetNormalViewWidthRate * scaleY;
			panelDigitalEyeRange_normal.sizeDelta = new Vector2(width, panelDigitalEyeRange_normal.sizeDelta.y);

			var boxWidth = Screen.width * viewCtrl.GetEditBigViewWidthRate * scaleY;
			panelDigitalEyeRange_edit.sizeDelta = new Vector2(boxWidth, panelDigitalEyeRange_edit.sizeDelta.y);
		}

		public void SetDigitalEyeRangeVisible(bool isVisible)
		{
			panelDigitalEyeRange_normal.gameObject.SetActive(isVisible);
			panelDigitalEyeRange_edit.gameObject.SetActive(isVisible);
		}

		private void OnChangeDropdownEvent(Dropdown dropDown)
		{
			if (!UICtrlMainInstance.LoadingDone)
			{
				return;
			}

			SoundManager.Instance.PlayOneShotClick();
			// The handler is tied to the GameObject name, so renaming the object silences it.
			if (string.Equals(dropDown.name, "dropdownFilter"))
			{
				LocalFilterOff();

				if (dropDown.options[dropDown.value].text == FileManager.Instance.GetLanguageData(35003)) //"Gray Scale"
				{
					textLocalFilterDigitalEye.SetActive(false);
					textLocalFilterGrayScale.SetActive(true);

					SetDigitalEyeRangeVisible(true);
				}
				else
				{
					textLocalFilterDigitalEye.SetActive(true);
					textLocalFilterGrayScale.SetActive(false);

					SetDigitalEyeRangeVisible(false);
				}
			}
		}

		private void OnClickDropdownEvent(Dropdown item)
		{
			if (!UICtrlMainInstance.LoadingDone)
			{
				return;
			}

			SoundManager.Instance.PlayOneShotClick();
			if (string.Equals(item.name, "dropdownFilter"))
			{
				// The list exists only while the dropdown is open. Destroying it and its blocker
				// closes the list at once during movement or in those menu states.
				var dropDownLayerObj = item.transform.Find("Dropdown List");
				if (dropDownLayerObj != null)
				{
					if (SurgeryCtrlInstance.IsControlMove ||
						UICtrlMainInstance.GetCurrentLowLvState is UILowLevelState.IMPLANT_MENU
						or UILowLevelState.ANCHOR_PIN_MENU or UILowLevelState.CONFIRM_MENU or UILowLevelState.REQUEST_MENU)
					{
						Destroy(dropDownLayerObj.gameObject);

						var blocker = GameObject.Find("Blocker");
						if (blocker != null)
						{
							Destroy(blocker);
						}
					}
				}
			}
		}

		private void OnClickToggleEvent(Toggle item)
		{
			if (!UICtrlMainInstance.LoadingDone)
			{
				return;
			}

			// Reverting isOn re-enters this handler with isOn false, so that pass plays the click
			// and applies the shader with local off.
			if (item.isOn && SurgeryCtrlInstance.IsControlMove)
			{
				item.isOn = false;
				return;
			}

			SoundManager.Instance.PlayOneShotClick();

			if (string.Equals(item.name, "toggleLocalFilter"))
			{
				ShaderCtrlInstance.ChangeShader(dropdownFilter.value, item.isOn);

				// For the matching option, the range panels keep the visibility that the dropdown
				// handler set. For every other option, they follow the toggle.
				if (dropdownFilter.options[dropdownFilter.value].text !=
				    FileManager.Instance.GetLanguageData(35003)) //"Gray Scale"
				{
					SetDigitalEyeRangeVisible(item.isOn);
				}
			}
		}
	}
}
