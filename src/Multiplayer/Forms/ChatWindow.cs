/*
 * A chat form: AddText appends incoming lines to a read-only rich text box, and the send path
 * takes the text typed in sendBox, trims it and raises onSendMessage for the owner to deliver,
 * then empties the box. The designer makes sendButton the AcceptButton, so pressing Enter and
 * clicking the button both end in Send. When the user closes the form it is only hidden, so the
 * same instance keeps its history and subscribers and can be shown again.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Common.Helpers;

namespace Common.Multiplayer.Forms
{
    ///This form is used to communicate with others in the server, or clients to their servers
    public class ChatWindow : Form
    {
        private System.ComponentModel.IContainer components;
        private RichTextBox receiveBox;
        private Button sendButton;
        public TextBox sendBox;

        public delegate void OnSendMessge(string text);
        /// <summary>
        /// Raised from Send with the trimmed, non-empty text. Send does not call AddText, so a
        /// subscriber that wants the outgoing line shown must call AddText itself.
        /// </summary>
        public event OnSendMessge onSendMessage;

        ///Construct using the specified icon
        public ChatWindow(Icon icon)
        {
            InitializeComponent();
            // Set after InitializeComponent, which applies the form's resources, so this icon is
            // the one that stays.
            this.Icon=icon;
        }

        ///Append text to the receive box, making the sender's name bold.
        public void AddText(string sender,string text)
        {
            // Moves the caret to the end with nothing selected, so the font and colour set below
            // apply to the text appended next. AddText("host","hi") writes a bold "host:" line and
            // then "hi" in the earlier font. With no sender, the text is one bold gray line. With
            // neither a sender nor text, nothing is added.
            receiveBox.SelectionStart=receiveBox.Rtf.Length;
            receiveBox.SelectionLength=0;
            if (!string.IsNullOrEmpty( sender )) {
                // A line without a sender before may have left the colour gray.
                receiveBox.SelectionColor=receiveBox.ForeColor;
                Font font = receiveBox.SelectionFont;
                // Not disposed: the box goes on drawing the appended text with this font.
                { Font newFont = new Font( font.FontFamily,font.Size,FontStyle.Bold );
                    receiveBox.SelectionFont=newFont;
                    receiveBox.AppendText( sender+":\r\n" );
                }
                receiveBox.SelectionFont=font;
                if (!string.IsNullOrEmpty( text )) {
                    receiveBox.AppendText( text+"\r\n" );
                }
            } else if (!string.IsNullOrEmpty(text)) {
                Font font = receiveBox.SelectionFont;
                { Font newFont=new Font( font.FontFamily,font.Size,FontStyle.Bold );
                    receiveBox.SelectionColor=SystemColors.GrayText;
                    receiveBox.SelectionFont=newFont;
                    receiveBox.AppendText( text+"\r\n" );
                }
                receiveBox.SelectionFont=font;         
            }
        }

        private void sendBox_KeyDown(object sender,KeyEventArgs e)
        {
        }

        ///"enter" key was pressed - dispatch the send message request, and clear the text.
        private void Send()
        {
            // Input that is only whitespace is not sent, but the box is still cleared below.
            string text=sendBox.Text.Trim();
            if ( !string.IsNullOrEmpty( text ) ) {
                if ( onSendMessage!=null) {
                    onSendMessage.Invoke( text );
                }
            }
            sendBox.Clear();
        }

        ///Hide instead of close.
        private void ChatWindow_FormClosing(object sender,FormClosingEventArgs e)
        {
            // Only a close by the user is turned into a hide. Closes for other reasons, such as
            // the application exiting, go ahead.
            if (e.CloseReason==CloseReason.UserClosing) {
                e.Cancel=true;
                this.Hide();
            }
        }

        public void ClearText()
        {
            receiveBox.Text="";
            sendBox.Text="";
        }

        ///"Send message" button clicked
        private void sendButton_Click(object sender,EventArgs e)
        {
            Send();
        }


        #region Generated Code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        ///Required method for Designer support - do not modify
        ///the contents of this method with the code editor.
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChatWindow));
            this.sendBox=new System.Windows.Forms.TextBox();
            this.receiveBox=new System.Windows.Forms.RichTextBox();
            this.sendButton=new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // sendBox
            // 
            resources.ApplyResources( this.sendBox,"sendBox" );
            this.sendBox.Name="sendBox";
            this.sendBox.KeyDown+=new System.Windows.Forms.KeyEventHandler( this.sendBox_KeyDown );
            // 
            // receiveBox
            // 
            resources.ApplyResources( this.receiveBox,"receiveBox" );
            this.receiveBox.BackColor=System.Drawing.SystemColors.Window;
            this.receiveBox.BorderStyle=System.Windows.Forms.BorderStyle.None;
            this.receiveBox.HideSelection=false;
            this.receiveBox.Name="receiveBox";
            this.receiveBox.ReadOnly=true;
            // 
            // sendButton
            // 
            resources.ApplyResources( this.sendButton,"sendButton" );
            this.sendButton.Image=global::Common.Properties.Resources.comments;
            this.sendButton.Name="sendButton";
            this.sendButton.UseVisualStyleBackColor=true;
            this.sendButton.Click+=new System.EventHandler( this.sendButton_Click );
            // 
            // ChatWindow
            // 
            resources.ApplyResources( this,"$this" );
            this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor=System.Drawing.SystemColors.Window;
            this.Controls.Add( this.sendButton );
            this.Controls.Add( this.receiveBox );
            this.Controls.Add( this.sendBox );
            this.AcceptButton=this.sendButton;
            this.Name="ChatWindow";
            this.TopMost=true;
            this.FormClosing+=new System.Windows.Forms.FormClosingEventHandler( this.ChatWindow_FormClosing );
            this.ResumeLayout( false );
            this.PerformLayout();

        }

        #endregion
        #endregion


    }
}
