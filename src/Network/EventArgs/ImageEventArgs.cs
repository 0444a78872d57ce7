/*
 * Gives handlers an image and its description from an image packet.
 */
using System;
using Common.Network.Packets;

namespace Common.Network.EventArgs
{
    public class ImageEventArgs : SpecialNetworkEventArgs
    {
        private ImagePacket imPacket;
        public ImageEventArgs(NetworkManagerConnection sender, ImagePacket packet)
            : base(sender)
        {
            this.imPacket = packet;
        }
        public string Description
        {
            get { return this.imPacket.Description; }
        }
        /// <summary>
        /// Returns the packet's image object each time it is read.
        /// </summary>
        public System.Drawing.Image Image
        {
            get { return this.imPacket.Image; }
        }
    }
}
