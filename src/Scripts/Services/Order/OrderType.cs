/*
 * Enumerations for order status, order process step and attachment kind; ListScene builds one
 * sprite per OrderStatusType value, in value order.
 */
namespace OBRANOR.Mobile.API.Lite.Services.Order
{
	public enum OrderStatusType
	{
		Order = 0,
		Model,
		CT,
		Scan,
		Waxup,
		Diagnose,
		Confirm,
		Rework,
		Report,
		Orderfix,
		Design,
		Production,
		Deilvery,
		Complete,
		R2Tray,
		Custom,
		Merging
	}

	public enum OrderProcessType
	{
		Create,
		Confirm,
		ConfirmButModified,
		Rework
	}

	public enum AttachType
	{
		Project,
		Diagnose
	}
}
