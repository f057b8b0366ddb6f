namespace ElsaVio.com.messagetech.www2
{
    // The CallStatus answer: present for a reference the service issued, null for one it did not.
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www2.messagetech.com/VGPlaceCallWS/")]
    public class CallStatusValues {
    }
}
