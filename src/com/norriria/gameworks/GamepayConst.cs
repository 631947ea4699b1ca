/*
 * Shared payment constants: integer request types for the two pay channels, string result codes
 * from the native payment layer, and string tags for request states and pay methods.
 */
namespace com.norriria.gameworks {

    public class GamepayConst 
    {
        //支付类型
        public const int REQUEST_TYPE_ALIPAY = 0;
        public const int REQUEST_TYPE_WXPAY = 1;

        //支付订单结果：支付宝或微信
        public const string RESULT_CODE_SUCCESS = "9000";  //订单支付成功
        public const string RESULT_CODE_PAYING  = "8000";  //您的订单已提交,请等待
        public const string RESULT_CODE_FAIL    = "4000";  //订单支付失败
        public const string RESULT_CODE_CANCEL  = "6001";  //用户取消
        public const string RESULT_CODE_NETWORK_ERR = "6002"; //网络连接出错
        public const string RESULT_CODE_UNKNOWN = "6004";   //支付结果未知
        public const string RESULT_CODE_ALLUNKNOWN = "0000"; //全支付渠道失败
    
        public const string UNKNOWN = "unknown";
        
        public const string REQUEST_STATE_PURCHASE    = "dopurchase";
        public const string REQUEST_STATE_RESTORE     = "restorepurchase";
        public const string REQUEST_PAYMETHOD_ALIPAY  = "alipay";
        public const string REQUEST_PAYMETHOD_WXPAY   = "wxpay";
        
    }
}
