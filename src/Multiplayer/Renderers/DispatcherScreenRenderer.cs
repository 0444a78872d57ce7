/*
 * Draws a dispatcher screen by writing text into an SVG template and rasterising it. The template
 * must hold a group with ID DYNAMIC whose subgroups TIME, WINDOW, BOTTOM0, BOTTOM1, L0 to L15 and
 * R0 to R15 each have a Text as their first element. The constructor looks up all 32 row texts at
 * once, so a missing row group throws there, while the other four texts are found and cached on
 * first use. Render then sets the clock, window, rows and bottom lines and draws the graphic at
 * Scale onto the given bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Common.svgops.Elements;
using Common.svgops;
using Common.Helpers;
using System.Xml;

namespace Common.Multiplayer.Renderers
{
    public class DispatcherScreenRenderer
    {
        private const int NUM_ITEMS=16;
        /// <summary>
        /// The constructor does not assign this to Scale, which stays 0 until a caller sets it.
        /// </summary>
        public const float DEFAULTSCALE=.0519f;
        
        private XmlDataDocument templateXML;
        public SVGraphic Graphic
        {
            get;
            set;
        }
        private Dictionary<int,Text> LeftPanelItems
        {
            get;
            set;
        }
        private Dictionary<int,Text> RightPanelItems
        {
            get;
            set;
        }
        public float Scale
        {
            get;
            set;
        }


        private Group rootDynamic;
        private Group RootDynamic
        {
            get
            {
                if (rootDynamic==null) {
                    // List.Find returns null when no group matches, so a template without DYNAMIC
                    // makes every lookup below throw.
                    rootDynamic=this.Graphic.Groups.Find( grp => grp.ID=="DYNAMIC" );
                }
                return rootDynamic;
            }
        }


        private Text time;
        private Text window;
        private Text bottom0;
        private Text bottom1;

        private Text Time
        {
            get
            {
                if (time==null) {
                    Group grp=RootDynamic.SubGroups.Find( grp1 => grp1.ID=="TIME" );
                    time=(Text) grp.Elements[0];
                }
                return time;
            }
        }
        private Text Window
        {
            get
            {
                if (window==null) {
                    Group grp=RootDynamic.SubGroups.Find( grp1 => grp1.ID=="WINDOW" );
                    window=(Text) grp.Elements[0];
                }
                return window;
            }
        }
        public Text Bottom0
        {
            get
            {
                if (bottom0==null) {
                    Group grp=RootDynamic.SubGroups.Find( grp1 => grp1.ID=="BOTTOM0" );
                    bottom0=(Text) grp.Elements[0];
                }
                return bottom0;
            }
        }
        public Text Bottom1
        {
            get
            {
                if (bottom1==null) {
                    Group grp=RootDynamic.SubGroups.Find( grp1 => grp1.ID=="BOTTOM1" );
                    bottom1=(Text) grp.Elements[0];
                }
                return bottom1;
            }
        }

        public DispatcherScreenRenderer(string xml)
        {
            this.templateXML=new XmlDataDocument();
            templateXML.LoadXml( xml );

            Graphic=new SVGraphic( templateXML,8 );
            InitItems();
        }

        private void InitItems()
        {
            LeftPanelItems=new Dictionary<int,Text>();
            RightPanelItems=new Dictionary<int,Text>();

            for (int i = 0; i<NUM_ITEMS; i++) {
                if (!LeftPanelItems.ContainsKey( i )) {
                    // Keys 0 to 15 map to the subgroups L0 to L15 and R0 to R15.
                    LeftPanelItems.Add( i,GetText( "L"+i ) );
                }
                if (!RightPanelItems.ContainsKey( i )) {
                    RightPanelItems.Add( i,GetText( "R"+i ) );
                }
            }
        }

        private void ClearItems()
        {
            for (int i = 0; i<NUM_ITEMS; i++) {
                LeftPanelItems[i].Value="";
                RightPanelItems[i].Value="";
            }
        }

        private void FillItems(List<MPTypes.DispatcherItem> leftItems,List<MPTypes.DispatcherItem> rightItems)
        {
            for (int i = 0; i<NUM_ITEMS; i++) {
                // Lists longer than NUM_ITEMS are cut to 16 rows. Shorter lists fill from row 0
                // and leave the remaining rows as ClearItems left them.
                if (leftItems.Count>i) {
                    LeftPanelItems[i].Value=leftItems[i].Text;
                }
                if (rightItems.Count>i) {
                    RightPanelItems[i].Value=rightItems[i].Text;
                }
            }
        }

        private Text GetText(string ID)
        {
            Group grp=RootDynamic.SubGroups.Find( grp1 => grp1.ID==ID );
            return ( Text ) grp.Elements[0];
        }

        public Bitmap Render(Bitmap bmp,DateTime currTime,int history,int future,List<MPTypes.DispatcherItem> leftItems,List<MPTypes.DispatcherItem> rightItems,string line0,string line1)
        {
            Time.Value=currTime.ToString( "HH:mm" );
            // The future offset is always shown as negative: a future of 30 or -30 both pass -30
            // to PlusMinus, while history is passed as given.
            Window.Value=StringHelper.PlusMinus( history )+"/"+StringHelper.PlusMinus( System.Math.Abs( future )*-1 );

            // Clearing first means rows beyond the new list's length don't keep text from the
            // previous Render; after 5 items and then 3, rows 3 and 4 are blank.
            ClearItems();
            FillItems( leftItems,rightItems );
            Bottom0.Value=line0;
            Bottom1.Value=line1;

            return Common.svgops.Render.ToBitmap( Graphic,bmp,Scale );
        }


    }
}
