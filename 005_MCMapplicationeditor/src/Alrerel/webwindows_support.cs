// Alrerel.webwindows_support is named only by a using directive (Common/MCMFileManager.cs); no member
// of it is used. This empty namespace, compiled into the editor, lets that directive resolve.
namespace Alrerel.webwindows_support
{
}
