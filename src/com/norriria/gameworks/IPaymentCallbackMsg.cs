namespace com.norriria.gameworks
{
    /// <summary>
    /// What a payment callback carries: a message for the caller.
    /// </summary>
    public interface IPaymentCallbackMsg
    {
        string GetMsg();
    }
}
