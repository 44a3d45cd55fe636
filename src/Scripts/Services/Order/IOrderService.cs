/*
 * Declares the order operations, each returning an observable of its response type: counting and
 * listing orders, optionally filtered by OrderStatusType and paged by page and rows per page;
 * fetching one order by its number; applying an OrderProcessType step to an Order; and, for
 * attachments, registering candidates, reporting upload completion and fetching attached files.
 */
using System;
using System.Collections.Generic;

namespace OBRANOR.Mobile.API.Lite.Services.Order
{
	public interface IOrderService
	{
		IObservable<GetOrderCountResponse> GetOrderCount();

		IObservable<GetOrderCountResponse> GetOrderCount(OrderStatusType orderStatusType);

		IObservable<GetOrderInfoResponse> GetOrderInfo(string orderNo);

		IObservable<GetOrderInfosResponse> GetOrderInfos();

		IObservable<GetOrderInfosResponse> GetOrderInfos(int page, int rowsPerPage);

		IObservable<GetOrderInfosResponse> GetOrderInfos(OrderStatusType orderStatusType);

		IObservable<GetOrderInfosResponse> GetOrderInfos(OrderStatusType orderStatusType, int page, int rowsPerPage);

		IObservable<OrderProcessResponse> OrderProcess(OrderProcessType orderProcessType, Order order);

		IObservable<RegisterAttachmentCandidatesResponse> RegisterAttachmentCandidates(string orderNo, OrderProcessType orderProcessType, IEnumerable<AttachmentCandidate> attachmentCandidates);

		IObservable<NotifyAttachmentsUploadCompleteResponse> NotifyAttachmentsUploadComplete(string orderNo, bool isSuccess = false);

		IObservable<GetAttachedFilesResponse> GetAttachedFiles(string orderNo, bool isLatest = false);
	}
}
