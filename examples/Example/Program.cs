using System;
using System.Windows.Forms;
using Common.Network;
using Common.Network.Packets;

namespace Example
{
    /// <summary>
    /// Joins a NetworkManagerServer and a NetworkManagerClient on a loopback port (the first
    /// argument, 9050 by default); after the handshake the client sends a message, and the window
    /// shows what the server received and writes it to standard output.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 9050;
            Form form = new Form { Text = "Common example", Width = 480, Height = 160 };
            TextBox received = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true };
            form.Controls.Add(received);

            NetworkManagerServer server = new NetworkManagerServer(form) { Address = "127.0.0.1", Port = port, AppName = "Example" };
            NetworkManagerClient client = new NetworkManagerClient(form, ClientTypes.FarUser) { IPAddress = "127.0.0.1", Port = port };
            server.ConfirmClientHandshake += (s, e) => e.Accept();
            server.Message += (s, e) =>
            {
                string line = "Server received from " + e.User + ": " + e.Message;
                received.AppendText(line + Environment.NewLine);
                Console.WriteLine(line);
            };
            client.HandshakeNeeded += (s, e) => e.Username = "example";
            client.HandshakeDone += (s, e) => client.Send(new MessagePacket("example", "Hello from the client"));
            client.ConnectingFailed += (s, e) => received.AppendText("Could not connect to port " + port + Environment.NewLine);

            form.Load += (s, e) =>
            {
                server.Listen();
                client.Connect();
            };
            form.FormClosed += (s, e) =>
            {
                client.Close();
                server.CloseAll();
            };
            Application.Run(form);
        }
    }
}
