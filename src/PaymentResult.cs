/*
 * Holds a purchase result with point totals, a product ID and an order ID. It also carries a
 * paymentList of per-payment PaymentInfo entries with their own result and point figures.
 * PaymentGetter is a setting getter typed to this result that adds no behaviour.
 */
using System;

/// <summary>
/// 課金結果データ.
/// </summary>
[Serializable]
public class PaymentResult : ISetting{
    public int    status                  { get; set; }
    public int    paidPoint               { get; set; }
    public int    periodPaymentPrice      { get; set; }
    public int    freePoint               { get; set; }
    public string product_id              { get; set; }
    public string order_id                { get; set; }
    public int    addPaidPoint            { get; set; }
    public int    bonusPaidPoint          { get; set; }
    public int    paymentNum              { get; set; }

    [Serializable]
    public class PaymentInfo
    {
        public int    result               { get; set; }
        public string info                 { get; set; }
        public string product_id           { get; set; }
        public string order_id             { get; set; }
        public int    addPaidPoint         { get; set; }
        public int    bonusPaidPoint       { get; set; }
        public int    periodPaymentPrice   { get; set; }
    }

    /// <summary>
    /// Holds one PaymentInfo per listed payment, and each entry carries its own product ID, order
    /// ID and point amounts.
    /// </summary>
    public PaymentInfo[] paymentList       { get; set; }
}

/// <summary>
/// 課金結果データゲッター.
/// </summary>
public class PaymentGetter : ISettingGetter<PaymentResult>{

}
