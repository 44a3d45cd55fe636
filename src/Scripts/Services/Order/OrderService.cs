/*
 * Maps each order operation to a relative path under api/me/orders and a WebClientProxyHelper call
 * that returns the matching response type. Enum arguments go into query strings through
 * Enum.GetName, so the server sees member names. Ints and order numbers are interpolated as given.
 */
using Newtonsoft.Json;
using OBRANOR.Mobile.API.Common;
using OBRANOR.Mobile.Framework.Net.Web;
using System;
using System.Collections.Generic;
using UniRx;

namespace OBRANOR.Mobile.API.Lite.Services.Order
{
	public class OrderService : IOrderService
	{
		public IObservable<GetOrderCountResponse> GetOrderCount()
			=> WebClientProxyHelper.Get<GetOrderCountResponse>("api/me/orders?count");

		/// <summary>
		/// Enum.GetName returns null for a value with no named member. That null interpolates as
		/// empty text, giving statusType= with no value.
		/// </summary>
		public IObservable<GetOrderCountResponse> GetOrderCount( OrderStatusType orderStatusType )
			=> WebClientProxyHelper.Get<GetOrderCountResponse>( $"api/me/orders?count&statusType={Enum.GetName( typeof( OrderStatusType ), orderStatusType )}" );

		public IObservable<GetOrderInfoResponse> GetOrderInfo(string orderNo)
			=> WebClientProxyHelper.Get<GetOrderInfoResponse>($"api/me/orders/{orderNo}");

		public IObservable<GetOrderInfosResponse> GetOrderInfos()
			=> WebClientProxyHelper.Get<GetOrderInfosResponse>("api/me/orders");

		/// <summary>
		/// For page 2 and rowsPerPage 20 the path is api/me/orders?page=2&amp;rowsPerPage=20; no
		/// range check is made here.
		/// </summary>
		public IObservable<GetOrderInfosResponse> GetOrderInfos( int page, int rowsPerPage )
			=> WebClientProxyHelper.Get<GetOrderInfosResponse>($"api/me/orders?page={page}&rowsPerPage={rowsPerPage}");

		public IObservable<GetOrderInfosResponse> GetOrderInfos( OrderStatusType orderStatusType )
			=> WebClientProxyHelper.Get<GetOrderInfosResponse>( $"api/me/orders?statusType={Enum.GetName( typeof( OrderStatusType ), orderStatusType )}" );

		public IObservable<GetOrderInfosResponse> GetOrderInfos( OrderStatusType orderStatusType, int page, int rowsPerPage )
			=> WebClientProxyHelper.Get<GetOrderInfosResponse>( $"api/me/orders?statusType={Enum.GetName( typeof( OrderStatusType ), orderStatusType )}&page={page}&rowsPerPage={rowsPerPage}" );

		/// <summary>
		/// Create posts to the collection path. The three modify types send a PUT to the same path
		/// with modifyType set to the case name. Any other value leaves url empty and the method
		/// Post.
		/// </summary>
		public IObservable<OrderProcessResponse> OrderProcess(OrderProcessType orderProcessType, Order order)
		{
			var webMethod = WebMethod.Post;
			string url = string.Empty;

			switch (orderProcessType)
			{
				case OrderProcessType.Create:
					url = "api/me/orders";
					webMethod = WebMethod.Post;
					break;
				case OrderProcessType.Confirm:
					url = $"api/me/orders?modifyType={"Confirm"}";
					webMethod = WebMethod.Put;
					break;
				case OrderProcessType.ConfirmButModified:
					url = $"api/me/orders?modifyType={"ConfirmButModified"}";
					webMethod = WebMethod.Put;
					break;
				case OrderProcessType.Rework:
					url = $"api/me/orders?modifyType={"Rework"}";
					webMethod = WebMethod.Put;
					break;
			}

			return WebClientProxyHelper.Send<Order, OrderProcessResponse>(webMethod, url, order);
		}

		/// <summary>
		/// submitType takes the OrderProcessType name, so Rework yields files?submitType=Rework
		/// under the order's path.
		/// </summary>
		public IObservable<RegisterAttachmentCandidatesResponse> RegisterAttachmentCandidates( string orderNo, OrderProcessType orderProcessType, IEnumerable<AttachmentCandidate> attachmentCandidates )
			=> WebClientProxyHelper.Post<IEnumerable<AttachmentCandidate>, RegisterAttachmentCandidatesResponse>( $"api/me/orders/{orderNo}/files?submitType={Enum.GetName( typeof( OrderProcessType ), orderProcessType )}", attachmentCandidates );

		/// <summary>
		/// isSuccess defaults to false, so a call without it reports Fail. The PUT carries no body.
		/// </summary>
		public IObservable<NotifyAttachmentsUploadCompleteResponse> NotifyAttachmentsUploadComplete( string orderNo, bool isSuccess = false )
		{
			string url = $"api/me/orders/{orderNo}/files?fileuploadStatusType={( isSuccess ? "Success" : "Fail" )}";

			return WebClientProxyHelper.Send<NotifyAttachmentsUploadCompleteResponse>( WebMethod.Put, url );
		}
		/// <summary>
		/// With isLatest the path gains the query mobile&amp;latest; otherwise the plain files path
		/// is requested.
		/// </summary>
		public IObservable<GetAttachedFilesResponse> GetAttachedFiles(string orderNo, bool isLatest = false)
			=> WebClientProxyHelper.Get<GetAttachedFilesResponse>( isLatest ? $"api/me/orders/{orderNo}/files?mobile&latest" : $"api/me/orders/{orderNo}/files" );
	}
}
