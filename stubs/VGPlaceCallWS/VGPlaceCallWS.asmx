<%@ WebService Language="C#" Class="VGPlaceCallWS" %>
// Plain stand-in for the voice gateway's call-placement service, for VGPlaceCall's example and tests (serve with start-web.sh).
using System.Collections.Generic;
using System.Web.Services;
using System.Xml.Serialization;

[XmlType(Namespace="http://www2.messagetech.com/VGPlaceCallWS/")]
public class CallStatusValues { }

[WebService(Namespace="http://www2.messagetech.com/VGPlaceCallWS/")]
public class VGPlaceCallWS : WebService {
    static readonly Dictionary<string, string[]> calls = new Dictionary<string, string[]>();
    static int next;

    // Records the request (MD5Digest is stored, not checked) and answers its reference number.
    [WebMethod]
    public string MakeCall(string CID, string UID, string NumberToCall, string CallerID, string URL, string UserReferenceID, string MD5Digest) {
        lock (calls) {
            string reference = (++next).ToString();
            calls[reference] = new string[] { CID, UID, NumberToCall, CallerID, URL, UserReferenceID, MD5Digest };
            return reference;
        }
    }

    // A recorded call has a status; an unknown reference gets none.
    [WebMethod]
    public CallStatusValues CallStatus(string ReferenceNumber) {
        lock (calls) return ReferenceNumber != null && calls.ContainsKey(ReferenceNumber) ? new CallStatusValues() : null;
    }
}
