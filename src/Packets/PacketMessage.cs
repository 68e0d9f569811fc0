/*
 * Wraps a received byte range as a read-only MessageBuffer; the constructor leaves Header unset.
 */
namespace Packets
{
    internal class PacketMessage
    {
        public Protocol.PacketId Header;
        public Messages2.MessageBuffer Payload;

        public PacketMessage(byte[] buffer, int offset, int length)
        {
            Payload = new Messages2.MessageBuffer(buffer, offset, length);
        }
    }
}
