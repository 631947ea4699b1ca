/*
 * Lists pausing and resuming of the game, plus four steps of recording a purchase: request,
 * success, failure, success-only.
 */
namespace com.norriria.gameworks
{
    /// <summary>
    /// The framework's app-wide events.
    /// </summary>
    public enum TGlobalEvents
    {
        PAUSE_GAME,
        LIVE_GAME,
        RECORD_PURCHASE_REQUEST,
        RECORD_PURCHASE_PURCHASE_SUCCESS,
        RECORD_PURCHASE_PURCHASE_FAIL,
        RECORD_PURCHASE_PURCHASE_SUCCESSONLY,
    }
}
