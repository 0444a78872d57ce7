/*
 * Holds one entry reported by a portal: the application, server code, up time, last-seen value and
 * open connections, with ToString giving a one-line summary.
 */
using System;
using System.Collections.Generic;

namespace Common.Multiplayer
{
    public class PortalInfo
    {
        public string Application
        {
            get;
            set;
        }

        public string ServerCode
        {
            get;
            set;
        }

        public int UpTime
        {
            get;
            set;
        }

        public int LastSeen
        {
            get;
            set;
        }

        public List<string> OpenConnections
        {
            get;
            set;
        }

        public PortalInfo(string Application,string ServerCode,int UpTime,int LastSeen,string OpenConnections)
        {
            this.Application=Application;
            this.ServerCode=ServerCode;
            this.UpTime=UpTime;
            this.LastSeen=LastSeen;
            this.OpenConnections=new List<string>();
            // The connections arrive as one semicolon-separated string. Empty pieces are dropped,
            // so "a;;b;" gives [a, b], and null gives an empty list.
            if (OpenConnections!=null)
                this.OpenConnections.AddRange(OpenConnections.Split(new string[] { ";" },StringSplitOptions.RemoveEmptyEntries));
        }

        public override string ToString()
        {
            return string.Format("{0} {1} Up:{2} Last:{3}",Application,ServerCode,UpTime,LastSeen);
        }
    }

}
