/*
 * Implements the order service in memory. The constructor fills a list of random orders once, and
 * each query filters or pages that list, wraps the result in an OK WebResponseMessage and returns
 * an observable that emits one response immediately. Process and upload-notification calls change
 * nothing and just report OK. Attachment calls make up file names and use fixed URLs, so no
 * request leaves the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OBRANOR.Mobile.Framework.Net.Web;
using UniRx;

namespace OBRANOR.Mobile.API.Lite.Services.Order
{
	public class TestOrderService : IOrderService
	{
		List<OrderInfo> _orderInfos;

		public TestOrderService()
		{
			_GenerateOrderInfos();
		}

		public IObservable<GetOrderCountResponse> GetOrderCount()
		{
			var webResponseMessage = new WebResponseMessage()
			{
				StatusCode = WebStatusCode.OK,
			};

			webResponseMessage.Content.SetAs<OrderCount>(new OrderCount()
			{
				Count = _orderInfos.Count
			});

			return Observable.Return<GetOrderCountResponse>(new GetOrderCountResponse(webResponseMessage));
		}

		public IObservable<GetOrderCountResponse> GetOrderCount(OrderStatusType orderStatusType)
		{
			var webResponseMessage = new WebResponseMessage()
			{
				StatusCode = WebStatusCode.OK,
			};

			webResponseMessage.Content.SetAs<OrderCount>(new OrderCount()
			{
				Count = _orderInfos.Count(oi => oi.StatusType == orderStatusType)
			});

			return Observable.Return<GetOrderCountResponse>(new GetOrderCountResponse(webResponseMessage));
		}

		public IObservable<GetOrderInfoResponse> GetOrderInfo(string orderNo)
		{
			var webResponseMessage = new WebResponseMessage()
			{
				StatusCode = WebStatusCode.OK,
			};

			// Single throws if no order has this number or if more than one does, so an unknown
			// orderNo raises an exception from this method instead of producing an error response.
			webResponseMessage.Content.SetAs<OrderInfo>(_orderInfos.Single(oi => oi.OrderNo == orderNo));

			return Observable.Return<GetOrderInfoResponse>(new GetOrderInfoResponse(webResponseMessage));
		}

		public IObservable<GetOrderInfosResponse> GetOrderInfos()
		{
			var webResponseMessage = new WebResponseMessage()
			{
				StatusCode = WebStatusCode.OK,
			};

			webResponseMessage.Content.SetAs<List<OrderInfo>>(_orderInfos);

			return Observable.Return<GetOrderInfosResponse>(new GetOrderInfosResponse(webResponseMessage));
		}

		public IObservable<GetOrderInfosResponse> GetOrderInfos(int page, int rowsPerPage)
		{
			var webResponseMessage = new WebResponseMessage()
			{
				StatusCode = WebStatusCode.OK,
			};

			// Pages are zero-based: page 2 with 10 rows per page skips 20 orders and takes up to
			// 10, and a page past the end yields an empty sequence.
			webResponseMessage.Content.SetAs<IEnumerable<OrderInfo>>(_orderInfos.Skip(page * rowsPerPage).Take(rowsPerPage));

			return Observable.Return<GetOrderInfosResponse>(new GetOrderInfosResponse(webResponseMessage));
		}

		public IObservable<GetOrderInfosResponse> GetOrderInfos(OrderStatusType orderStatusType)
		{
			var webResponseMessage = new WebResponseMessage()
			{
				StatusCode = WebStatusCode.OK,
			};

			webResponseMessage.Content.SetAs<IEnumerable<OrderInfo>>(_orderInfos.Where(oi => oi.StatusType == orderStatusType));

			return Observable.Return<GetOrderInfosResponse>(new GetOrderInfosResponse(webResponseMessage));
		}

		public IObservable<GetOrderInfosResponse> GetOrderInfos(OrderStatusType orderStatusType, int page, int rowsPerPage)
		{
			var webResponseMessage = new WebResponseMessage()
			{
				StatusCode = WebStatusCode.OK,
			};

			// Filtering happens before paging, so page numbers count only the matching orders.
			webResponseMessage.Content.SetAs<IEnumerable<OrderInfo>>(_orderInfos.Where(oi => oi.StatusType == orderStatusType)
																				 .Skip(page * rowsPerPage)
																				 .Take(rowsPerPage));

			return Observable.Return<GetOrderInfosResponse>(new GetOrderInfosResponse(webResponseMessage));
		}

		public IObservable<OrderProcessResponse> OrderProcess(OrderProcessType orderProcessType, Order order)
		{
			return Observable.Return<OrderProcessResponse>(new OrderProcessResponse(new WebResponseMessage()
			{
				StatusCode = WebStatusCode.OK
			}));
		}

		public IObservable<RegisterAttachmentCandidatesResponse> RegisterAttachmentCandidates(string orderNo, OrderProcessType orderProcessType, IEnumerable<AttachmentCandidate> attachmentCandidates)
		{
			// Each candidate keeps its name and gets a 32-character hex name made from a new GUID
			// with its dashes removed. Select is deferred, so the GUIDs are created when the
			// sequence is enumerated.
			var attachments = attachmentCandidates.Select(ac => new Attachment()
			{
				FileName = ac.Name,
				ChangedFileName = Guid.NewGuid().ToString().Replace("-", ""),
				UploadUrl = "https://portal.example/"
			});

			var webResponseMessage = new WebResponseMessage()
			{
				StatusCode = WebStatusCode.OK
			};

			webResponseMessage.Content.SetAs<IEnumerable<Attachment>>(attachments);

			return Observable.Return<RegisterAttachmentCandidatesResponse>(new RegisterAttachmentCandidatesResponse(webResponseMessage));
		}

		public IObservable<NotifyAttachmentsUploadCompleteResponse> NotifyAttachmentsUploadComplete(string orderNo, bool isSuccess = false)
		{
			return Observable.Return<NotifyAttachmentsUploadCompleteResponse>(new NotifyAttachmentsUploadCompleteResponse(new WebResponseMessage()
			{
				StatusCode = WebStatusCode.OK
			}));
		}

		/// <summary>
		/// Ignores orderNo and isLatest and always returns the same three files, dated thirty days
		/// before today.
		/// </summary>
		public IObservable<GetAttachedFilesResponse> GetAttachedFiles(string orderNo, bool isLatest = false)
		{
			var attachedFiles = new List<AttachedFile>();

			attachedFiles.Add(new AttachedFile()
			{
				Name = "TEST.ctd",
				Type = AttachType.Diagnose,
				CreateDate = DateTime.Now.Subtract(TimeSpan.FromDays(30)).ToString("yyyy-MM-dd"),
				AccessUrl = "https://portal.example"
			});

			attachedFiles.Add(new AttachedFile()
			{
				Name = "TEST.smd",
				Type = AttachType.Diagnose,
				CreateDate = DateTime.Now.Subtract(TimeSpan.FromDays(30)).ToString("yyyy-MM-dd"),
				AccessUrl = "https://portal.example"
			});

			attachedFiles.Add(new AttachedFile()
			{
				Name = "TEST.proj",
				Type = AttachType.Diagnose,
				CreateDate = DateTime.Now.Subtract(TimeSpan.FromDays(30)).ToString("yyyy-MM-dd"),
				AccessUrl = "https://portal.example"
			});

			var webResponseMessage = new WebResponseMessage()
			{
				StatusCode = WebStatusCode.OK
			};

			webResponseMessage.Content.SetAs<List<AttachedFile>>(attachedFiles);

			return Observable.Return<GetAttachedFilesResponse>(new GetAttachedFilesResponse(webResponseMessage));
		}

		/// <summary>
		/// Clears any existing list before filling it, so a second call replaces the orders instead
		/// of appending to them.
		/// </summary>
		void _GenerateOrderInfos()
		{
			if (_orderInfos == null)
			{
				_orderInfos = new List<OrderInfo>();
			}

			_orderInfos.Clear();

			var patientNames = new[] { "전길남", "Rey Ozzie", "Mark Russinovich", "Sergey Brin", "Linus Torbalds", "Richard Stallman" };
			// Next(8, 80) returns 8 to 79, and the loop starts at 1, so the list holds howMuch
			// minus 1 orders, from 7 to 78.
			var howMuch = new Random().Next(8, 80);

			for (int i = 1; i < howMuch; ++i)
			{
				// An order number joins R-, the current Unix time in seconds, one random digit
				// from 1 to 8 and the loop index padded to two digits; at time 1000 with digit 4
				// and i = 3 it is R-1000403. The index at the end keeps numbers distinct within
				// one generation, which the Single in GetOrderInfo relies on.
				var sb = new StringBuilder("R-");

				sb.Append(((int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString());
				sb.Append(new Random().Next(1, 9));
				sb.Append(i.ToString("D2"));

				// Date, patient name and status come from howMuch, which stays fixed for the whole
				// loop, so every order in one generation shares them. For howMuch = 20 the name
				// index is 20 % 6 = 2, the status is 20 % 14 = 6 cast to OrderStatusType, and both
				// dates are 20 days ago.
				var orderInfo = new OrderInfo()
				{
					OrderNo = sb.ToString(),
					Identifier = Guid.NewGuid().ToString().Replace("-", ""),
					OrderDate = DateTime.Now.Subtract(TimeSpan.FromDays(howMuch)).ToString("yyyy-MM-dd"),
					PatientName = patientNames[howMuch % 6],
					StatusType = (OrderStatusType)(howMuch % 14),
					SurgeryDate = DateTime.Now.Subtract(TimeSpan.FromDays(howMuch)).ToString("yyyy-MM-dd"),
				};

				_orderInfos.Add(orderInfo);
			}
		}
	}
}
