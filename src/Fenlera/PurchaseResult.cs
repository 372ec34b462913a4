using UnityEngine.Purchasing;
using DavinciConnector;

namespace Fenlera
{
	/// <summary>
	/// Immutable outcome of one purchase attempt. With a failure reason the product may be null.
	/// </summary>
	public class PurchaseResult
	{
		private readonly bool _success;
		private readonly CommerceProduct _commerceProduct;
		private readonly PurchaseFailureReason? _failureReason;
		private readonly bool _isAsynchronous;

		public PurchaseResult(bool success, CommerceProduct commerceProduct, PurchaseFailureReason? failureReason = null, bool isAsynchronous = false)
		{
			_success = success;
			_commerceProduct = commerceProduct;
			_failureReason = failureReason;
			_isAsynchronous = isAsynchronous;
		}

		public bool Success { get { return _success; } }
		public bool HasProduct { get { return _commerceProduct != null; } }
		/// <summary>
		/// Throws if there is no product; check HasProduct before reading this or Sku.
		/// </summary>
		public long ProductAmount { get { return _commerceProduct.Amount; } }
		public PurchaseFailureReason? FailureReason { get { return _failureReason; } }
		public bool IsAsynchronous { get { return _isAsynchronous; } }
		public string Sku { get { return _commerceProduct.name; } }

		/// <summary>
		/// Used before the store is ready, so no product is attached.
		/// </summary>
		public static PurchaseResult PurchasingUnavailable()
		{
			return new PurchaseResult(false, null, PurchaseFailureReason.PurchasingUnavailable);
		}
	}
}
