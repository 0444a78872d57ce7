/*
 * A control that shows a portal's entries in a details list. Query copies the current URL and
 * APIKey into its PortalQuery and starts it. When the query raises updatePortalInformation, the
 * list is rebuilt from the returned PortalInfo objects. The query object is created once in the
 * constructor and disposed with the control.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Common.Multiplayer
{
    public class PortalJoinControl : UserControl
    {
        private PortalQuery query;
        private IContainer components;
        private Common.Widgets.SuperListView ListView;
        private ColumnHeader appColumn;
        private ColumnHeader healthColumn;
        private ColumnHeader uptimeColumn;
        private ColumnHeader availableColumn;

        [Description( "The URL of the server" )]
        public string URL
        {
            get;
            set;
        }

        [Description( "The API key of the server." )]
        public string APIKey
        {
            get;
            set;
        }

        ///Construct with default settings
        public PortalJoinControl()
        {
            InitializeComponent();

            URL="http://localhost/lineops/server.php";
            APIKey="YOUR-API-KEY";

            // Query() passes the URL and APIKey current at that time on to the query.
            query=new PortalQuery( URL );
            query.APIkey=APIKey;
            query.updatePortalInformation+=new OnUpdatePortalInformation( query_updatePortalInformation );
        }

        ///Initiate a query
        public void Query()
        {
            // Every exception from starting the query is swallowed, so a failure leaves the list
            // as it was and the caller gets no notice.
            try {
                query.URL=URL;
                query.APIkey=APIKey;
                query.BeginQuery();
            }
            catch (WebException) { }
            catch (Exception) { }
        }

        ///When we've received information, execute the delegate.
        void query_updatePortalInformation(List<PortalInfo> info)
        {
            // The list is replaced, not merged, so an empty result clears it. BeginUpdate and
            // EndUpdate hold redrawing until all rows are added.
            ListView.BeginUpdate();
            ListView.Items.Clear();
            foreach (PortalInfo item in info) {
                ListView.Items.Add( PortalInfo2ListViewItem(item) );
            }
            ListView.EndUpdate();
        }

        ///Convert a portal info object to a ListViewItem
        ListViewItem PortalInfo2ListViewItem(PortalInfo item)
        {
            // The sub-items follow the application name in the order last-seen, up time, then the
            // fixed text "---". ServerCode and OpenConnections are not shown.
            return new ListViewItem( item.Application ) {
                    SubItems={ item.LastSeen.ToString(),item.UpTime.ToString(),"---" }
                };
        }

        ///Our dispose method
        protected override void Dispose(bool disposing)
        {
            if ( disposing ) {
                if ( components!=null ) {
                    components.Dispose();
                }
                // query is a field created in the constructor, not held in components, so it is
                // disposed here by hand.
                if ( query!=null ) {
                    query.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        ///Required method for Designer support - do not modify
        ///the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.ListView=new Common.Widgets.SuperListView();
            this.appColumn=new System.Windows.Forms.ColumnHeader();
            this.healthColumn=new System.Windows.Forms.ColumnHeader();
            this.uptimeColumn=new System.Windows.Forms.ColumnHeader();
            this.availableColumn=new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // ListView
            // 
            this.ListView.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
					this.appColumn,
					this.healthColumn,
					this.uptimeColumn,
					this.availableColumn} );
            this.ListView.Location=new System.Drawing.Point( 3,96 );
            this.ListView.Name="ListView";
            this.ListView.Size=new System.Drawing.Size( 646,287 );
            this.ListView.TabIndex=0;
            this.ListView.UseCompatibleStateImageBehavior=false;
            this.ListView.View=System.Windows.Forms.View.Details;
            // 
            // appColumn
            // 
            this.appColumn.Text="Station";
            this.appColumn.Width=100;
            // 
            // healthColumn
            // 
            this.healthColumn.Text="Health";
            // 
            // uptimeColumn
            // 
            this.uptimeColumn.Text="Up Time";
            this.uptimeColumn.Width=120;
            // 
            // availableColumn
            // 
            this.availableColumn.Text="Open";
            this.availableColumn.Width=300;
            // 
            // PortalJoinControl
            // 
            this.AutoScaleDimensions=new System.Drawing.SizeF( 6F,13F );
            this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.ListView );
            this.Name="PortalJoinControl";
            this.Size=new System.Drawing.Size( 663,432 );
            this.ResumeLayout( false );

        }

        #endregion
    }
}
