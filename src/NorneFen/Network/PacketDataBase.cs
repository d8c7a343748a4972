/*
 * Base payload types for the requests and responses in these handlers. The response base reports
 * an error code and text. These come from the attached response packet when one is set. Otherwise
 * they come from a custom pair that defaults to ErrorCode.SERVER and a localization key looked up
 * at read time.
 */
namespace NorneFen.Network
{
    public class PacketDataBase
    {
    }
    
    public class ResponsePacketDataBase : PacketDataBase
    {
        private _ResponsePacketBase mPacket;
        private ErrorCode mCustomErrorCode = ErrorCode.SERVER;
        private string mCustomErrorString = "Message/PacketError";

        public _ResponsePacketBase packet { get { return mPacket; } set { mPacket = value; } }

        public ErrorCode errorCode
        {
            get { return this.mPacket != null ? this.mPacket.errorCode : mCustomErrorCode; }
        }

        public string errorString
        {
            // Without a packet, the stored string is passed to LocalizationManager.Get as a key,
            // as with the default "Message/PacketError".
            get { return this.mPacket != null ? this.mPacket.errorString : LocalizationManager.instance.Get(mCustomErrorString); }
        }

        public void SetCustomError(ErrorCode errorCode, string errorString)
        {
            mCustomErrorCode = errorCode;
            mCustomErrorString = errorString;
        }
    }
}
