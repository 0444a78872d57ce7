/*
 * Carries one PanelUpdate across the network and holds the parameter encoding that SetupDataPacket
 * and SuperPanelUpdatePacket also call. Serialize writes the parameter array, then the location,
 * tree name, erase-only flag, erase rectangle and erase flag. Deserialize reads them back in that
 * same order into a new PanelUpdate.
 */
using System;
using System.Collections.Generic;
using Common.IO;
using static Common.Multiplayer.MPTypes;

namespace Common.Network.Packets
{
    public class PanelUpdatePacket : INetworkPacket
    {
        /// <summary>
        /// Gives the property a fresh PanelUpdate so it has a value before Deserialize replaces it.
        /// </summary>
        internal PanelUpdatePacket()
        {
            PanelUpdate = new PanelUpdate();
        }

        public PanelUpdatePacket(PanelUpdate panelupdate)
        {
            PanelUpdate = panelupdate;
        }

        public PanelUpdate PanelUpdate { get; protected set; }


        /// <summary>
        /// Uses the same scheme as NetworkPacketParser.ReadParamObjects: an int count, then for
        /// each item either tag 1 with a string or tag 2 with an int wrapped in Int. A negative
        /// count yields null.
        /// </summary>
        internal static object[] ReadParams(StreamHelper stream)
        {
            object[] _params = null;
            int _paramsCount = stream.ReadInt();
            if (_paramsCount >= 0)
            {
                List<object> paramList = new List<object>();
                for (int index = 0; index < _paramsCount; index++)
                {
                    byte type = stream.ReadByte();
                    switch (type)
                    {
                        case 1:
                            paramList.Add(stream.ReadString());
                            break;
                        case 2:
                            paramList.Add(new Common.Wrappers.Int(stream.ReadInt()));
                            break;
                        default:
                            throw new Exception("Object type number \"" + type + "\" is unknown!");

                    }
                }
                _params = paramList.ToArray();
            }
            return _params;
        }

        /// <summary>
        /// Throws on a null array and on any element that is neither a string nor an Int; for
        /// example, {"a", Int(5)} becomes count 2, then 1, "a", then 2, 5.
        /// </summary>
        internal static void WriteParams(object[] _params, StreamHelper stream)
        {
            if (_params == null) throw new ArgumentNullException("_params");
            stream.Write(_params.Length);
            foreach (object obj in _params)
            {
                if (obj is string)
                {
                    stream.Write((byte)1);
                    stream.Write((string)obj);
                }
                else if (obj is Common.Wrappers.Int)
                {
                    stream.Write((byte)2);
                    stream.Write((obj as Common.Wrappers.Int).Value);
                }
                else throw new Exception("Object type \"" + obj.GetType().Name + "\" is unknown!");
            }
        }

        #region INetworkPacket Members

        void INetworkPacket.Deserialize(StreamHelper stream)
        {
            // The fields are gathered into a local and assigned at the end, so a read that throws
            // leaves the previous PanelUpdate in place.
            PanelUpdate update = new PanelUpdate();
            update._params = ReadParams(stream);
            update.Location = stream.ReadPoint();
            update.treeName = stream.ReadString();
            // This order (eraseOnly, eraseRect, erase) differs from the order
            // SuperPanelUpdatePacket uses for the same fields, so neither layout can read the
            // other's bytes.
            update.eraseOnly = stream.ReadBool();
            update.eraseRect = stream.ReadRectangle();
            update.erase = stream.ReadBool();
            PanelUpdate = update;
        }

        void INetworkPacket.Serialize(StreamHelper stream)
        {
            WriteParams(PanelUpdate._params, stream);
            stream.Write(PanelUpdate.Location);
            stream.Write(PanelUpdate.treeName);
            stream.Write(PanelUpdate.eraseOnly);
            stream.Write(PanelUpdate.eraseRect);
            stream.Write(PanelUpdate.erase);
        }

        #endregion
    }
}
