// Stand-in for the Unity IAP plug-in (UnityEngine.Purchasing): there is no store here. A purchase
// comes unpaid, without a receipt; only a test's own call to SetPaid gives it one.
namespace UnityEngine.Purchasing
{
	public class PurchaseEventArgs
	{
		public readonly string productId;

		public string receipt { get; private set; }

		public PurchaseEventArgs(string productId) { this.productId = productId; }

		public void SetPaid(string receipt) { this.receipt = receipt; }
	}
}
