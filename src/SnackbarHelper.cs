/*
 * Builds snackbar messages and queues them through the SnackbarManager singleton. Hint and
 * collectable rewards appear as info or gift messages. Store, network, receipt and generic
 * failures appear as errors. A pending purchase notice also logs a Davinci event.
 */
using Fenlera;
using Syreza;

public class SnackbarHelper {

    public static void ShowNewHintsEarned(int hintAmount) {
		// One hint uses its own string. Any other amount is formatted into the hint_purchase_toast
		// string, so 5 yields the plural message with 5.
		var message = hintAmount == 1 ? Singleton<Localization>.Instance.GetUpperCaseString("one_new_hint") : string.Format(Singleton<Localization>.Instance.GetUpperCaseString("hint_purchase_toast"), hintAmount);
		var data = new SnackbarData(){ 
		    message = message, 
		    type = SnackbarType.Info
		};
		Singleton<SnackbarManager>.Instance.Show(data);
	}

	public static void ShowNewCollectablesEarned(int amount) {
		// Makes the same singular or plural choice, but takes its strings from the campaign's
		// localization instead of the global one.
		var message = amount == 1 ? Singleton<CampaignManager>.Instance.GetLocalizedString("campaign_new_collectable_one", true) : string.Format(Singleton<CampaignManager>.Instance.GetLocalizedString("campaign_new_collectable", true), amount);
		var data = new SnackbarData(){
		    message = message,
		    type = SnackbarType.Gift
		};
    	        Singleton<SnackbarManager>.Instance.Show(data);
	}

	public static void ShowIapManagerError(string storeName) {
		// The store name is formatted into the localized not-logged-in message.
		var data = new SnackbarData(){
		    message = string.Format(Singleton<Localization>.Instance.GetString("not_logged_in_store_message"), storeName),
       	            type = SnackbarType.Error
		};
		Singleton<SnackbarManager>.Instance.Show(data);
	}

	public static void ShowNoNetworkError() {
		var data = new SnackbarData(){
			message = Singleton<Localization>.Instance.GetString("no_network_message"),
       	            type = SnackbarType.Error
		};
		Singleton<SnackbarManager>.Instance.Show(data);
	}

	public static void ShowReceiptVerificationError() {
		// This message is fixed English text rather than a localized key.
		var data = new SnackbarData(){
			message = "Verification failed. Please contact our support.",
       	            type = SnackbarType.Error
		};
		Singleton<SnackbarManager>.Instance.Show(data);
	}

	public static void ShowGenericError() {
		var data = new SnackbarData(){ 
			message = Singleton<Localization>.Instance.GetString("generic_try_again_later_message"),
       	            type = SnackbarType.Error
		};
		Singleton<SnackbarManager>.Instance.Show(data);
	}

	public static void ShowPurchasePending(long hints, string sku) {
		var message = Singleton<Localization>.Instance.GetUpperCaseString("hint_purchase_pending_toast");
		var data = new SnackbarData(){ 
			message = string.Format(message, hints),
       	            type = SnackbarType.Info
		};
		Singleton<SnackbarManager>.Instance.Show(data);
		// Records the SKU as a pending purchase GUI interaction alongside the notice.
		Spitfire.DavinciEvents.LogEvent(DavinciEventType.GuiInteraction, "purchase", sku, "pending");
	}
}
