/*
 * Runs the coupon entry screen. Start applies the saved language, shows the app name and version,
 * closes the wait popup, reports the "Coupon" scene as ready and focuses the first input field.
 * Update lets Tab cycle focus through the fields and lets Enter submit. Submitting joins the
 * fields with dashes and rejects codes shorter than 14 characters with a popup. Otherwise it
 * registers the device with the code. On success it stores the master-code flag and starts the
 * change to the "List" scene; on failure it clears the fields.
 */
using System.Text;
using OBRANOR.Mobile.API.Lite.Services.License;
using SysaTix.Content.Popup;
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.Language;
using SysaTix.Core.RalsaBex;
using SysaTix.Core.Sceen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SysaTix.Content.Coupon
{
	public class CouponControl : MonoBehaviour
	{
		private void Start()
		{
			// Attaches the submit click handler; OnDestroy detaches it again through
			// RemoveCouponPanel.
			this.InitializeCouponPanel();
			var text = FileManager.Instance.CurrentLanguage;
			LanguageControl.Instance.ChangeLanguage(text);
			this.textAppName.text = Application.productName;
			this.textAppName.gameObject.SetActive(true);
			this.textVersion.text = SceneControl.Instance.GetApplicationVersionString;
			UIPopupManager.Instance.WaitClose();
			SceneControl.Instance.SceneChangeDone("Coupon");
			// Focus starts on the first field, and this index is what the Tab handling in Update
			// advances from.
			this.selectedInputFieldIndex = 0;
			this.inputFields[this.selectedInputFieldIndex].Select();
			this.inputFields[this.selectedInputFieldIndex].ActivateInputField();
		}

		private void Update()
		{
			if (Input.GetButtonUp("Tab"))
			{
				// Tab moves to the next field and wraps past the last one back to 0; with three
				// fields the order is 0, 1, 2, 0.
				this.selectedInputFieldIndex++;
				if (this.selectedInputFieldIndex >= this.inputFields.Length)
				{
					this.selectedInputFieldIndex = 0;
				}
				this.inputFields[this.selectedInputFieldIndex].Select();
				this.inputFields[this.selectedInputFieldIndex].ActivateInputField();
			}
			if (Input.GetButtonUp("Enter"))
			{
				// Enter takes the same path as a click, so it only submits when the button's
				// GameObject is named "btnSubmit".
				this.OnClickButton(this.btnSubmit);
			}
		}

		private void OnDestroy()
		{
			this.RemoveCouponPanel();
			Resources.UnloadUnusedAssets();
		}

		private void InitializeCouponPanel()
		{
			EventTriggerEX.Add(this.btnSubmit.gameObject, EventTriggerType.PointerClick, delegate(BaseEventData eventData) { this.OnClickButton(this.btnSubmit); });
		}

		private void RemoveCouponPanel()
		{
			// Unity's overloaded null check also catches a button that has already been destroyed
			// during teardown.
			if (this.btnSubmit != null)
			{
				EventTriggerEX.Remove(this.btnSubmit.gameObject);
			}
		}

		private string GetCouponCode()
		{
			var stringBuilder = new StringBuilder();
			// Puts "-" between fields with no leading or trailing dash, so "AB12", "CD34", "EF56"
			// give "AB12-CD34-EF56". An empty field still contributes its dash.
			for (var i = 0; i < this.inputFields.Length; i++)
			{
				if (i != 0)
				{
					stringBuilder.Append("-");
				}
				stringBuilder.Append(this.inputFields[i].text);
			}
			return stringBuilder.ToString();
		}

		private void RemoveCouponCode()
		{
			for (var i = 0; i < this.inputFields.Length; i++)
			{
				this.inputFields[i].text = string.Empty;
			}
		}

		private void OnChangeInputField(InputField item)
		{
			// Auto-advances after four characters. The field index comes from the last character
			// of its GameObject name, so "input1" gives 1 and focus moves to field 2. The guard
			// returns for a negative index or the last field, which keeps num + 1 inside the
			// array.
			if (item.text.Length >= 4)
			{
				var num = ConvertUnitEX.IntParse(item.name.Substring(item.name.Length - 1, 1));
				if (num < 0 || this.inputFields.Length - 1 <= num)
				{
					return;
				}
				this.inputFields[num + 1].Select();
				this.inputFields[num + 1].ActivateInputField();
			}
		}

		private void OnClickButton(Button item)
		{
			if (item.name == "btnSubmit")
			{
				var couponCode = this.GetCouponCode();
				// The length includes the dashes: three four-character fields give 4+1+4+1+4 = 14,
				// the shortest code accepted, while "AAAA-BBBB-CC" (12) is rejected.
				if (couponCode.Length < 14)
				{
					var languageData = FileManager.Instance.GetLanguageData(91061);
					UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, languageData, null);
					return;
				}
				// Opens the wait popup before the asynchronous registration; the callback below
				// handles both outcomes.
				UIPopupManager.Instance.WaitOpen();
				RalsaBexEX.RegisterDevice(
					couponCode,
					delegate(RegisterDeviceResult registerResponse)
					{
						if (registerResponse.IsSuccess)
						{
							// The master-code flag is stored on SceneControl before the scene
							// change begins.
							SceneControl.Instance.IsMasterCode = registerResponse.IsMasterCode;
							SceneControl.Instance.SceneChangeBegin("List");
							return;
						}
						// On failure every field is emptied; focus stays where it was.
						this.RemoveCouponCode();
					});
			}
		}

		private int selectedInputFieldIndex;

		[SerializeField]
		private Text textAppName;

		[SerializeField]
		private Text textVersion;

		[SerializeField]
		private InputField[] inputFields;

		[SerializeField]
		private Button btnSubmit;
	}
}
