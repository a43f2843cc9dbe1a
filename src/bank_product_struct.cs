/*
 * Describes one bank offer by its store ids and its crystal and research values. It can attach the
 * Google sku info whose product id matches its Google id.
 */
using System;

[System.Serializable]
public class bank_product_struct {
    public string apple_product_id;
    public string google_product_id;
    public int base_crystal_value ;
    public int bonus_crystal_value; 
    public int bouns_research_value;
    public int bank_id;

    public bool is_avaible = true;

    GoogleSkuInfo _google_sku_info;
    public GoogleSkuInfo google_sku_info
    {
        get { return _google_sku_info; }
    }
    
    public void load_from(GoogleSkuInfo product)
    {
        // Mismatched ids throw ArgumentException and leave any earlier sku info in place.
        if (google_product_id != product.productId)
        {
            throw new ArgumentException("Google product id don't match product id! Check id before calling load_from()");
        }
        _google_sku_info = product;
    }

    /// <summary>
    /// Always returns the Google id.
    /// </summary>
    public string product_id
    {
        get
        {
            return google_product_id;
        }
    }
}
