/*
 * Sorts backend error results: one check says whether a failed call may be retried, and another
 * routes an error to at most one registered callback. For request-limit errors it first records a
 * five-minute limit window.
 */
using System;
using UnityEngine;

using GALVOVEL.Utils;

namespace GALVOVEL {
	public class ErrorHandlerManager : Singleton<ErrorHandlerManager>{

		public delegate void BackendBaseErrorHandler();

		public BackendBaseErrorHandler OnOtherDeviceLoginDetectedError;
		public BackendBaseErrorHandler OnMaintenanceError;
		public BackendBaseErrorHandler OnTooManyRequestError;
		public BackendBaseErrorHandler OnTooManyRequestByLocalError;
		public BackendBaseErrorHandler OnDeviceBlockError;

		internal int RetryLimit = 3;
		internal bool IsBlocked = false;

		internal bool IsRateLimited = false;
		internal System.DateTime RateLimitUntil = System.DateTime.MinValue;

		/// <summary>
		/// True for status 502 and above or client-side request failures, so 500 and 501 are not
		/// retried.
		/// </summary>
		internal bool IsRetryable(GalvovelReturnObject ex)
		{
			if (ex.StatusCode >= 502 || ex.IsClientRequestFailError())
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// The checks stop at the first match, so an error of several kinds fires only the earliest
		/// handler.
		/// </summary>
		internal void DispatchError(GalvovelReturnObject galvovelException)
		{
			//TooManyRequestError, 요청 제한 에러 체크
			if (galvovelException.IsTooManyRequestError())
			{
				this.IsRateLimited = true;
				// An error at 10:00 UTC sets the limit to end at 10:05 UTC.
				RateLimitUntil = System.DateTime.UtcNow.AddMinutes(5);
				OnTooManyRequestError?.Invoke();
			}

			else if (galvovelException.IsMaintenanceError())
				OnMaintenanceError?.Invoke();

			else if (galvovelException.IsTooManyRequestByLocalError())
				OnTooManyRequestByLocalError?.Invoke();

			else if (galvovelException.IsDeviceBlockError())
				OnDeviceBlockError?.Invoke();
		}
	}
}
