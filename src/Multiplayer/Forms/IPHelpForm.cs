/*
 * A dialog that lets the user pick an address for this computer. The local IPv4 addresses,
 * loopback included, fill a combo box, and a WAN address is fetched as plain text from
 * WANIPQueryURL when the user asks for detection. Choosing the LAN or WAN button copies the
 * matching address into IPAddress and closes with DialogResult.OK; Cancel empties IPAddress and
 * closes with DialogResult.Cancel. LANAddress follows the combo box selection, while WANAddress is
 * set only by a reply that passes StringHelper.IsValidIP. Detection uses WebClient's async
 * pattern, so the form stays responsive while it waits.
 */
using System;
using System.Windows.Forms;
using System.Net;
using Common.Network.Query;
using Common.Helpers;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;

namespace Common.Multiplayer.Forms
{
    ///This form will test the computer's IP address structure and suggest its IP Address
    public class IPHelpForm : Form
    {
        /// <summary>
        /// Shown in wanIPLabel until a valid WAN address arrives, and again each time detection
        /// restarts.
        /// </summary>
        private const string UNKNOWN_ADDRESS="??? . ??? . ??? . ???";
        private WebClient webClient;
        private IContainer components;
        private Label infoLabel;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Button lanUseButton;
        private Label label6;
        private Label wanIPLabel;
        private Button wanUseButton;
        private Button detectButton;
        private Button cancelButton;
        private ComboBox comboBox1;

        ///The queried IP address which the user has chosen to use
        public string IPAddress
        {
            get;
            set;
        }

        ///THe LAN address of the computer
        private string LANAddress
        {
            get;
            set;
        }

        ///The WAN address of the computer
        private string WANAddress
        {
            get;
            set;
        }

        ///The URL of the server in which to query the WAN address
        public string WANIPQueryURL
        {
            get;
            set;
        }

        public IPHelpForm(Icon icon,string WANIPQueryURL)
        {
            InitializeComponent();

            this.Icon=icon;
            this.WANIPQueryURL=WANIPQueryURL;

            // The constructor only reads local addresses; no WAN request is sent until the detect
            // button is clicked.
            wanIPLabel.Text=UNKNOWN_ADDRESS;

            //Get the LAN IP Address
            GetLanAddress();

            webClient=new WebClient();
            webClient.DownloadStringCompleted+=new DownloadStringCompletedEventHandler( webClient_DownloadStringCompleted );
        }

        ///Cancel
        private void cancelButton_Click(object sender,EventArgs e)
        {
            IPAddress="";
            DialogResult=DialogResult.Cancel;
            this.Close();
        }

        ///Set IP to LAN address
        private void lanUseButton_Click(object sender,EventArgs e)
        {
            IPAddress=LANAddress;
            DialogResult=DialogResult.OK;
            this.Close();
        }

        ///Set IP address to WAN address
        private void wanUseButton_Click(object sender,EventArgs e)
        {
            IPAddress=WANAddress;
            DialogResult=DialogResult.OK;
            this.Close();
        }
        
        ///Redetect WAN IP address
        private void detectButton_Click(object sender,EventArgs e)
        {
            BeginGetWanAddress();
        }

        ///Attempt to get LAN IP address
        private void GetLanAddress()
        {
            // With no addresses at all, the combo box and the LAN button are disabled, so
            // LANAddress is never set.
            List<IPAddress> ips=IPInfo.GetIPv4Addresses( true ); //Get them all INCLUDING Loopback
            if (ips.Count>0) {
                comboBox1.DataSource=ips.ToArray(); //Make them available to the combobox
                lanUseButton.Enabled=true;
            } else {
                comboBox1.Enabled=false;
                lanUseButton.Enabled=false;
            }
        }

        ///Attempt to get WAN IP address
        private void BeginGetWanAddress()
        {
            wanIPLabel.Text=UNKNOWN_ADDRESS;
            // Disabled while a request is in flight, since one WebClient runs one download at a
            // time. The catch turns it back on if the request cannot start, for example when
            // WANIPQueryURL is not a valid URI, and the label stays unknown.
            detectButton.Enabled=false;
            try {
                webClient.DownloadStringAsync( new Uri( WANIPQueryURL ) );                
            } catch {
                detectButton.Enabled=true;
            }
        }

        ///Called when web server has replied.
        private void webClient_DownloadStringCompleted(object sender,DownloadStringCompletedEventArgs e)
        {
            // Re-enabled on every outcome. A failed or invalid reply leaves the label at the
            // unknown text but keeps any WANAddress and enabled WAN button from an earlier
            // success.
            detectButton.Enabled=true;
            if (!e.Cancelled && e.Error==null) {
                string ipaddress=e.Result;
                if ( StringHelper.IsValidIP( ipaddress ) ) {
                    WANAddress=ipaddress;
                    wanIPLabel.Text=WANAddress;
                    wanUseButton.Enabled=true;
                }
            }
        }

        ///Use the selected LAN address
        private void comboBox1_SelectedIndexChanged(object sender,EventArgs e)
        {
            // SelectedValue is the IPAddress object itself because no ValueMember is set, so
            // ToString gives the dotted address.
            LANAddress=comboBox1.SelectedValue.ToString();
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IPHelpForm));
            this.infoLabel=new System.Windows.Forms.Label();
            this.label1=new System.Windows.Forms.Label();
            this.label2=new System.Windows.Forms.Label();
            this.label3=new System.Windows.Forms.Label();
            this.label4=new System.Windows.Forms.Label();
            this.lanUseButton=new System.Windows.Forms.Button();
            this.label6=new System.Windows.Forms.Label();
            this.wanIPLabel=new System.Windows.Forms.Label();
            this.wanUseButton=new System.Windows.Forms.Button();
            this.detectButton=new System.Windows.Forms.Button();
            this.cancelButton=new System.Windows.Forms.Button();
            this.comboBox1=new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // infoLabel
            // 
            this.infoLabel.AccessibleDescription=null;
            this.infoLabel.AccessibleName=null;
            resources.ApplyResources( this.infoLabel,"infoLabel" );
            this.infoLabel.Name="infoLabel";
            // 
            // label1
            // 
            this.label1.AccessibleDescription=null;
            this.label1.AccessibleName=null;
            resources.ApplyResources( this.label1,"label1" );
            this.label1.Name="label1";
            // 
            // label2
            // 
            this.label2.AccessibleDescription=null;
            this.label2.AccessibleName=null;
            resources.ApplyResources( this.label2,"label2" );
            this.label2.ForeColor=System.Drawing.SystemColors.ControlText;
            this.label2.Name="label2";
            // 
            // label3
            // 
            this.label3.AccessibleDescription=null;
            this.label3.AccessibleName=null;
            resources.ApplyResources( this.label3,"label3" );
            this.label3.Name="label3";
            // 
            // label4
            // 
            this.label4.AccessibleDescription=null;
            this.label4.AccessibleName=null;
            resources.ApplyResources( this.label4,"label4" );
            this.label4.Name="label4";
            // 
            // lanUseButton
            // 
            this.lanUseButton.AccessibleDescription=null;
            this.lanUseButton.AccessibleName=null;
            resources.ApplyResources( this.lanUseButton,"lanUseButton" );
            this.lanUseButton.BackgroundImage=null;
            this.lanUseButton.Name="lanUseButton";
            this.lanUseButton.UseVisualStyleBackColor=true;
            this.lanUseButton.Click+=new System.EventHandler( this.lanUseButton_Click );
            // 
            // label6
            // 
            this.label6.AccessibleDescription=null;
            this.label6.AccessibleName=null;
            resources.ApplyResources( this.label6,"label6" );
            this.label6.Name="label6";
            // 
            // wanIPLabel
            // 
            this.wanIPLabel.AccessibleDescription=null;
            this.wanIPLabel.AccessibleName=null;
            resources.ApplyResources( this.wanIPLabel,"wanIPLabel" );
            this.wanIPLabel.Name="wanIPLabel";
            // 
            // wanUseButton
            // 
            this.wanUseButton.AccessibleDescription=null;
            this.wanUseButton.AccessibleName=null;
            resources.ApplyResources( this.wanUseButton,"wanUseButton" );
            this.wanUseButton.BackgroundImage=null;
            this.wanUseButton.Name="wanUseButton";
            this.wanUseButton.UseVisualStyleBackColor=true;
            this.wanUseButton.Click+=new System.EventHandler( this.wanUseButton_Click );
            // 
            // detectButton
            // 
            this.detectButton.AccessibleDescription=null;
            this.detectButton.AccessibleName=null;
            resources.ApplyResources( this.detectButton,"detectButton" );
            this.detectButton.BackgroundImage=null;
            this.detectButton.Name="detectButton";
            this.detectButton.UseVisualStyleBackColor=true;
            this.detectButton.Click+=new System.EventHandler( this.detectButton_Click );
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleDescription=null;
            this.cancelButton.AccessibleName=null;
            resources.ApplyResources( this.cancelButton,"cancelButton" );
            this.cancelButton.BackgroundImage=null;
            this.cancelButton.Name="cancelButton";
            this.cancelButton.UseVisualStyleBackColor=true;
            this.cancelButton.Click+=new System.EventHandler( this.cancelButton_Click );
            // 
            // comboBox1
            // 
            this.comboBox1.AccessibleDescription=null;
            this.comboBox1.AccessibleName=null;
            resources.ApplyResources( this.comboBox1,"comboBox1" );
            this.comboBox1.BackgroundImage=null;
            this.comboBox1.FormattingEnabled=true;
            this.comboBox1.Name="comboBox1";
            this.comboBox1.SelectedIndexChanged+=new System.EventHandler( this.comboBox1_SelectedIndexChanged );
            // 
            // IPHelpForm
            // 
            this.AccessibleDescription=null;
            this.AccessibleName=null;
            resources.ApplyResources( this,"$this" );
            this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage=null;
            this.Controls.Add( this.comboBox1 );
            this.Controls.Add( this.cancelButton );
            this.Controls.Add( this.detectButton );
            this.Controls.Add( this.wanUseButton );
            this.Controls.Add( this.wanIPLabel );
            this.Controls.Add( this.label6 );
            this.Controls.Add( this.lanUseButton );
            this.Controls.Add( this.label4 );
            this.Controls.Add( this.label3 );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.infoLabel );
            this.FormBorderStyle=System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon=null;
            this.MaximizeBox=false;
            this.MinimizeBox=false;
            this.Name="IPHelpForm";
            this.ShowInTaskbar=false;
            this.ResumeLayout( false );
            this.PerformLayout();

        }
        
        #endregion

    }
}
