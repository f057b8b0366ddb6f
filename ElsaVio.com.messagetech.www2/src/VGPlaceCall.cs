/*
 * Wraps a SOAP web service that places phone calls and reports their status, sending each request
 * over HTTP through the SoapHttpClientProtocol base class. MakeCall takes the call details plus a
 * digest value and returns the service's string reply. CallStatus takes a reference number and
 * returns a CallStatusValues result. Each operation comes both as a blocking method and as a
 * Begin/End pair, and each End method must receive the IAsyncResult that its Begin method
 * returned.
 */
namespace ElsaVio.com.messagetech.www2
{
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="VGPlaceCallSoap", Namespace="http://www2.messagetech.com/VGPlaceCallWS/")]
    public class VGPlaceCall : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public VGPlaceCall() {
            // Every call made through this instance goes to this default endpoint unless Url is
            // changed first.
            this.Url = "http://www2.messagetech.com/VGPlaceCallWS/VGPlaceCallWS.asmx";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www2.messagetech.com/VGPlaceCallWS/MakeCall", RequestNamespace="http://www2.messagetech.com/VGPlaceCallWS/", ResponseNamespace="http://www2.messagetech.com/VGPlaceCallWS/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string MakeCall(string CID, string UID, string NumberToCall, string CallerID, string URL, string UserReferenceID, string MD5Digest) {
            // The arguments are packed in parameter order because Invoke serializes them by
            // position against MakeCall's signature.
            object[] results = this.Invoke("MakeCall", new object[] {
                        CID,
                        UID,
                        NumberToCall,
                        CallerID,
                        URL,
                        UserReferenceID,
                        MD5Digest});
            // results[0] holds the single wrapped return value, and a SOAP fault surfaces as an
            // exception from Invoke rather than reaching this cast.
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginMakeCall(string CID, string UID, string NumberToCall, string CallerID, string URL, string UserReferenceID, string MD5Digest, System.AsyncCallback callback, object asyncState) {
            // Starts the same request without blocking, calls callback when it completes, and
            // carries asyncState back through the returned IAsyncResult.
            return this.BeginInvoke("MakeCall", new object[] {
                        CID,
                        UID,
                        NumberToCall,
                        CallerID,
                        URL,
                        UserReferenceID,
                        MD5Digest}, callback, asyncState);
        }
        
        public string EndMakeCall(System.IAsyncResult asyncResult) {
            // EndInvoke waits for the response if it has not yet arrived and rethrows any error
            // raised by the request.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }

        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www2.messagetech.com/VGPlaceCallWS/CallStatus", RequestNamespace="http://www2.messagetech.com/VGPlaceCallWS/", ResponseNamespace="http://www2.messagetech.com/VGPlaceCallWS/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CallStatusValues CallStatus(string ReferenceNumber) {
            object[] results = this.Invoke("CallStatus", new object[] {
                        ReferenceNumber});
            // The response element is deserialized into CallStatusValues, so this cast matches the
            // declared return type.
            return ((CallStatusValues)(results[0]));
        }
        
        public System.IAsyncResult BeginCallStatus(string ReferenceNumber, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CallStatus", new object[] {
                        ReferenceNumber}, callback, asyncState);
        }
        
        public CallStatusValues EndCallStatus(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CallStatusValues)(results[0]));
        }
    }
}
