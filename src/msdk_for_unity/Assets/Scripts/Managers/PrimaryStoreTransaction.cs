public class PrimaryStoreTransaction
{
    public const int STATUS_UNDEFINED = 0;
    public const int STATUS_INITIALIZED = 1;
    public const int STATUS_PENDING = 127;
    public const int STATUS_INVALID = 204;
    public const int STATUS_DONE = 255;

    //! The unique store product identifier.
    public string productId;
    //! The unique identifier for the transaction.
    public string purchaseNumber;
    //! The transaction identifier from the store
    public string transactionId;
    //! The transaction status
    public int status;

    public PrimaryStoreTransaction()
    {
        status = STATUS_UNDEFINED;
    }
}
