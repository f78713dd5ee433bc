/*
 * Wraps an Android in-app billing Java object and turns its string callbacks into static C#
 * events. Loading the class builds a receiver GameObject and, on a device, creates the Java object
 * with IAPSettings.GoogleKey. Requests go out through the static methods. Results come back into
 * the private instance methods, which parse the strings and raise events. In the editor, requests
 * are answered at once with stub results: an empty product list, a cancelled purchase, or a
 * finished restore. With auto-update on, every completed or restored purchase id is added to a
 * list that isProductPurchased reads.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class InAppPurchasePlugin : MonoBehaviour {
    /// <summary>
    /// Created when the class is first touched, before m_isInitialed runs initialPlugin below,
    /// because static fields are set in the order they are written. The fixed name gives callbacks
    /// a single target object.
    /// </summary>
    private static readonly InAppPurchasePlugin iapp = new GameObject("InAppPurchasePluginReceive#").AddComponent<InAppPurchasePlugin>();

    static string nativeJavaClassName = "com.UnityGoogleIapPlugin.Wrapper";

	/// <summary>
	/// Stays false until the Java side reports a successful billing setup through OnInitIapSuccess.
	/// </summary>
	static bool canUseIap = false;

    /// <summary>
    /// Created at most once by _addTransactionObserverIAP and released in OnDestroy. Calls that
    /// need it do nothing while it is null.
    /// </summary>
    private static AndroidJavaObject ajo = null;

	public delegate void EventType_ProductDataArray(ProductData[] pd);
    static public event EventType_ProductDataArray onProductsRequestDidReceiveResponse;

	public delegate void EventTypeNullArgs();
    static public event EventTypeNullArgs onRestoreCompletedTransactionsFinished;

	public delegate void EventType_String_Int_String(string s1, int i, string s2);
    static public event EventType_String_Int_String onRestoredTransaction;
    static public event EventType_String_Int_String onCompletedTransaction;

    public delegate void EventType_String(string s);
    static public event EventType_String onCancelledTransaction;
    static public event EventType_String onFailedToRestoreCompletedTransactions;
    static public event Action<bool> onInitFinished = null;

    public delegate void EventType_String_Int(string s, int i);

    public delegate void EventType_String_String(string s1, string s2);
    static public event EventType_String_String onFailedTransaction;

    private static bool m_isInitialed = initialPlugin();

    [Serializable]
	public class ProductData
	{
		public readonly string identifier;	
		public readonly string price;
		public readonly string title;
		public readonly string description;

		public ProductData (string productIdentifier, string productPrice, string productTitle, string productDescription)
		{
			this.identifier = productIdentifier;
			this.price = productPrice;
			this.title = productTitle;
			this.description = productDescription;		
		}
	}
	
    // Use this for initialization
	void Start () {
        
		// Keeps the receiver across scene loads so that callbacks arriving after a scene change
		// still find it.
		DontDestroyOnLoad(this);
	}

    private void OnLaunchPurchaseSuccess(string message)
    {
        // The one string is passed both as the product id and as the receipt, with a quantity of
        // 1.
        this.OnCompletedTransactionForAndroid(message, 1, message);
    }

    private void OnLaunchPurchaseCancel(string message)
    {
        this.OnCancelledTransaction(message);
    }

    private void OnLaunchPurchaseFail(string message)
    {
        // Expects "productId+error". For example, "gem_pack+timeout" gives ("gem_pack",
        // "timeout"). A message with no '+' makes parts[1] throw IndexOutOfRangeException.
        string[] parts = message.Split('+');
        this.OnFailedTransactionForAndroid(parts[0], parts[1]);
    }
    private void OnInitIapSuccess( string message ){
         // The event fires before canUseIap is set, so a handler that calls canMakePayments still
         // sees the previous value.
         if (onInitFinished != null)
         {
             onInitFinished(true);
         }

		canUseIap = true;
    }

    private void OnInitIapFail(string message)
    {
        if ( onInitFinished != null ){
            onInitFinished(false);
        }

		canUseIap = false;
    }
    private void OnDestroy()
    {
        if (ajo != null)
        {
            // After disposal, purchase and consume calls do nothing, because they skip a null ajo.
            ajo.Dispose();
        }
        ajo = null;
    }

	static void _addTransactionObserverIAP(){
        if (ajo == null)
        {
            // Passes false and the Google key to the Java constructor.
            ajo = new AndroidJavaObject(nativeJavaClassName, new object[] { false, IAPSettings.GoogleKey } );
		}
	}

	static bool initialPlugin(){

        if (!Application.isEditor)
        {
            _addTransactionObserverIAP();
        }

        if (m_isInitialed)
            m_isInitialed = true;

		return true;
	}

	static bool _canMakePaymentsIAP(){
		return canUseIap;
	}

	static public bool canMakePayments(){

		if( Application.isEditor ){
			return false;
		}

		return _canMakePaymentsIAP();
	}
	
	static void _requestProductDataIAP(string productIdsSequence) {
	}
	
	static public void requestProductData(string[] productIdentifiers){
		if( Application.isEditor ){
			// An empty string parses into an empty ProductData array. Splitting gives one empty
			// segment, and that segment has fewer than four fields.
			iapp.OnProductsRequestDidReceiveResponse( string.Empty );
		}else{
			// Product ids are joined with the U+FFFF separator, the same character
			// parseProductsSequence splits on.
			_requestProductDataIAP(string.Join(m_separator0, productIdentifiers));
		}
	}
	
	void OnProductsRequestDidReceiveResponse(string productsSequence){
		if(onProductsRequestDidReceiveResponse != null){
			onProductsRequestDidReceiveResponse(parseProductsSequence(productsSequence));
		}
	}
	
	static void _purchaseProductIAP( string productIdentifier, int quantity, string payLoad, bool again = true ){

		if(ajo != null){
			// Passes true where the Java method takes its second argument, not the quantity value.
			ajo.Call( "Purchase", productIdentifier, true, payLoad, again );
		}
	}
	
	static public void purchaseProduct(string productIdentifier){
		// Uses a quantity of 1, an empty payload and again = true.
		purchaseProduct( productIdentifier, 1, string.Empty );
	}
	
	static public void purchaseProduct( string productIdentifier, int quantity, string payLoad, bool again = true ){
		if( Application.isEditor ){
			// In the editor, every purchase is reported as cancelled right away.
			iapp.OnCancelledTransaction( productIdentifier );
		}else{
			_purchaseProductIAP( productIdentifier, quantity, payLoad, again );
		}
	}

	// productId = productid, quantity = 1, receipt = receipt(json 格式)
	void OnRestoredTransaction(string productId, int quantity, String receipt)
	{
		if (onRestoredTransaction != null)
		{
			onRestoredTransaction(productId, quantity, receipt);
		}
	}

    void OnCompletedTransaction(string jsonReceive)
    {
        // Needs a JSON object with "productID", "quantity" and "receipt". The quantity is turned
        // into text and then parsed as Int32.
        JsonData jd = JsonMapper.ToObject<JsonData>(jsonReceive);

        string productID = jd["productID"].ToString();
        int quantity = System.Convert.ToInt32(jd["quantity"].ToString());
        string receipt = jd["receipt"].ToString();

        if (onCompletedTransaction != null)
        {
            onCompletedTransaction(productID, quantity, receipt);
        }
    }
	
	
	//android : productId = productid, quantity = 1, receipt = purchaseToken
	void OnCompletedTransactionForAndroid(string productId, int quantity, string receipt)
	{
		if (onCompletedTransaction != null)
		{
			onCompletedTransaction(productId, quantity, receipt);
		}
	}
	
	void OnCancelledTransaction(string productId)
	{
		if (onCancelledTransaction != null)
		{
			onCancelledTransaction(productId);
		}
	}

    void OnFailedTransaction(string errorDescription)
    {
        if (onFailedTransaction != null)
        {
            // This callback carries no product id, so "None" is passed in its place.
            onFailedTransaction("None", errorDescription);
        }
    }

	//productId, errorDescription
	void OnFailedTransactionForAndroid(string str1, string error)
	{
		if (onFailedTransaction != null)
		{
			onFailedTransaction(str1, error);
		}
	}

    static void _restoreCompletedTransactionsIAP()
    {

	}
	
	static public void restoreCompletedTransactions()
    {
        // Resets the updated flag and the purchased list before the restore starts, so a stale
        // list is never reported as current.
        m_isInAppPurchaseUpdated = false;
        m_purchasedProducts.Clear();

		if( Application.isEditor ){
			iapp.OnRestoreCompletedTransactionsFinished();
        }else{
			_restoreCompletedTransactionsIAP();
		}
	}
	
	void OnRestoreCompletedTransactionsFinished()
	{
        // Sets the flag before the event, so handlers already see isInAppPurchaseUpdated as true.
        m_isInAppPurchaseUpdated = true;
		if(onRestoreCompletedTransactionsFinished != null){
			onRestoreCompletedTransactionsFinished();
        }
	}
	
	void OnFailedToRestoreCompletedTransactions(string errorDescription)
	{
		if (onFailedToRestoreCompletedTransactions != null)
		{
			onFailedToRestoreCompletedTransactions(errorDescription);
		}
	}

	static void _manualConsumeAll(){
		if( ajo != null ){
			ajo.Call( "ManualConsumeAll" );
		}
	}

	static public void manualConsumeAll(){

        if (!Application.isEditor)
        {

            // Runs initialPlugin again only when m_isInitialed is false. That creates the Java
            // object if it does not exist yet.
            if (!m_isInitialed)
                m_isInitialed = initialPlugin();
            
		    _manualConsumeAll();
        }
	}

	/// <summary>
	/// U+FFFF and U+FFFE are Unicode noncharacters, so they do not turn up in normal product text.
	/// </summary>
	static string m_separator0 = new string('\uFFFF', 1);
    static string m_separator1 = new string('\uFFFE', 1);

	/// <summary>
	/// Products are separated by U+FFFF, and within a product the fields are separated by U+FFFE in
	/// the order id, price, title, description. For example, "a⟨FFFE⟩0.99⟨FFFE⟩Gold⟨FFFE⟩Coins"
	/// gives one ProductData. A segment with fewer than four fields is skipped. If at least one
	/// segment parses, the array sized to the segment count is returned; otherwise an empty array
	/// is returned.
	/// </summary>
	static ProductData[] parseProductsSequence(string productsSequence)
	{
		string[] ps = productsSequence.Split(m_separator0.ToCharArray());
		int totalProductCount = ps.Length;
		char[] separator = m_separator1.ToCharArray();
		ProductData[] data  = new ProductData[totalProductCount];
		int count = 0;

		foreach(string p in ps)
		{
			string[] parseItem = p.Split(separator);
			if (parseItem.Length > 3)
			{
				data[count] = new ProductData( parseItem[0], parseItem[1], parseItem[2],  parseItem[3]);
				count++;
			}
		}

		if( count > 0 ){
			return data;
		}else{
			return new ProductData[0];
		}
	}
	
	//for developer to called
	static private bool m_bInAppPurchaseAutoUpdate = false;
	static private bool m_isInAppPurchaseUpdated = false;
	
	/// <summary>
	/// The flag stops didPurchasedProduct from being subscribed twice. Turning it off always
	/// unsubscribes, which does nothing if the handler was not attached.
	/// </summary>
	static public void setInAppPurchaseAutoUpdate(bool bEnable)
	{
		if (bEnable)
		{
			if (m_bInAppPurchaseAutoUpdate == false)
			{
                Debug.Log("setInAppPurchaseAutoUpdate: Enable");
				m_bInAppPurchaseAutoUpdate = true;
                onRestoredTransaction += didPurchasedProduct;
                onCompletedTransaction += didPurchasedProduct;
			}
		}
		else
		{
            Debug.Log("setInAppPurchaseAutoUpdate: Disable");
			m_bInAppPurchaseAutoUpdate = false;
            onRestoredTransaction -= didPurchasedProduct;
            onCompletedTransaction -= didPurchasedProduct;
		}
	}
	
	/// <summary>
	/// Holds purchased product ids with no duplicates. It is cleared when a restore starts.
	/// </summary>
	static private List<string> m_purchasedProducts = new List<string>();
	static public bool isProductPurchased(string identifier)
	{
		return m_purchasedProducts.Contains(identifier);
	}
	
    static public bool isInAppPurchaseUpdated
    {
        get { return m_isInAppPurchaseUpdated; }
        private set { m_isInAppPurchaseUpdated = value; }
    }
	
	
	
	/// <summary>
	/// Only the id is kept. Quantity and receipt are dropped.
	/// </summary>
	static private void didPurchasedProduct(string identifier, int quantity, string receipt)
	{
		if (isProductPurchased(identifier) == false)
			m_purchasedProducts.Add(identifier);
	}
}
