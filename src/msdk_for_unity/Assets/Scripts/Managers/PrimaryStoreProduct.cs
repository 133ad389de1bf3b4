using System.Collections.Generic;

public class PrimaryStoreProduct
{
    // Not saved fields and properties
    private MSDK.msdk_PrimaryStoreItem _source;

    //! Flag to indicate if a valid primary store item was successfully retrieved
    private bool _isValid = false;
    public MSDK.msdk_PrimaryStoreItem SourceItem
    {
        get
        {
            return _source;
        }
    }

    //! Flag to indicate if the primary store item is active in Game Analytics and Houston
    private bool _isEnabled = false;

    public bool IsValid
    {
        get
        {
            return _isValid;
        }
    }

    public bool IsEnabled
    {
        get
        {
            return _isEnabled;
        }
    }

    public int Priority
    {
        get
        {
            return _priority;
        }
    }

    public int FreeBonus
    {
        get
        {
            return _freeBonus;
        }
    }

    // Saved fields and properties
    //! The store priority for this item.
    private int _priority = 0;

    //! The free bonus for this item.
    private int _freeBonus = 0;

    //! The key used for getting the icon associated to this item.
    private string _iconKey;

    //! The ID for this product.
    private uint _itemId = 0;
    public uint ItemId
    {
        get
        {
            return _itemId;
        }
    }

    //! The unique store product identifier.
    private string _productId = null;
    public string ProductId
    {
        get
        {
            return _productId;
        }
    }

    //! The product type, i.e. if the product is a real consumable, turbo, etc.
    private MSDK.msdk_ProductType _productType = MSDK.msdk_ProductType.None;
    public MSDK.msdk_ProductType ProductType
    {
        get
        {
            return _productType;
        }
    }

    //! The product status.
    private MSDK.msdk_ProductStatus _productStatus = MSDK.msdk_ProductStatus.Undefined;
    public MSDK.msdk_ProductStatus ProductStatus
    {
        get
        {
            return _productStatus;
        }
    }

    //! The localized price with currency for this store product.
    private string _formattedPrice = null;
    public string FormattedPrice
    {
        get
        {
            return _formattedPrice;
        }
    }

    //! The localized title for this store product.
    private string _localizedTitle = null;
    public string LocalizedTitle
    {
        get
        {
            return _localizedTitle;
        }
    }

    public string IconKey
    {
        get
        {
            return _iconKey;
        }
    }

    public PrimaryStoreProduct()
    {
        _isValid = false;
    }

    public PrimaryStoreProduct(MSDK.msdk_PrimaryStoreItem source)
    {
        _source = source;

        _itemId = source.itemId;
        _productId = source.storePack.m_productIdentifier;
        _productType = source.storePack.m_productType;
        _productStatus = source.storePack.m_productStatus;
        _formattedPrice = source.storePack.m_formattedPrice;
        _localizedTitle = source.storePack.m_localizedTitle;

        try
        {
            _isEnabled = bool.Parse(source.args["1"]);
            _priority = int.Parse(source.args["2"]);
            _freeBonus = int.Parse(source.args["3"]);
            _iconKey = source.args["4"];

            _isValid = true;
        }
        catch
        {
            UnityEngine.Debug.LogError("The primary store product got from Houston doesn't have valid args: ");

            foreach (KeyValuePair<string, string> item in source.args)
            {
                Assets.Scripts.Logger.Log("- source.args[\"" + item.Key + "\"] = \"" + item.Value + "\"");
            }
            _isValid = false;
        }
    }
}
