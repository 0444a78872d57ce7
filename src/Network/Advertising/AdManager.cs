/*
 * Fetches one advertisement in the background. The constructor starts a BackgroundWorker, and each
 * run performs one stage: first it loads previously shown ad codes from a local file, then
 * downloads the ad text, then the image. The completion handler restarts the worker until text and
 * image are done. After the image stage, OnAdAvailable fires if the ad code is non-empty and
 * unseen, and the code joins the in-memory set. UpdateAdCode writes that set back to the same
 * file.
 */
using System;
using System.Linq;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Drawing;
using Common.Collections;

namespace Common.Network.Advertising
{
    public class AdManager : IDisposable
    {
        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event AdAvailable OnAdAvailable = delegate { };

        private WebClient client;
        private BackgroundWorker worker;
        private string imageURL;
        private string currentAdCode;
        private SimpleSet<string> adCodes = new SimpleSet<string>();
        private string adURL;
        private string product;
        private string language;

        private string shownAdsPath;
        private bool loadedPrevAds = false;
        private bool loadedAdText = false;
        private bool loadedImage = false;

        public Image CurrentAdImage { get; private set; }
        public string CurrentAdText { get; private set; }
        public string CurrentAdURL { get; private set; }

        public AdManager(string shownAdsPath, string adURL, string product, string language)
        {
            this.shownAdsPath = shownAdsPath;
            this.adURL = adURL;
            this.product = product;
            this.language = language;
            this.client = new WebClient();
            client.BaseAddress = string.Empty;
            client.Proxy = null;

            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Stages advance even when a download fails, because the fetch methods swallow their
        /// errors, so the cycle ends after three runs: previous ads, text, image. If reading the
        /// file throws, loadedPrevAds stays false and the next run retries that stage.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // set up run again if download is not done...
            if (!loadedImage || !loadedAdText)
                worker.RunWorkerAsync();
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!loadedPrevAds)
            {
                GetPrevAds();
                loadedPrevAds = true;
            }
            else if (!loadedAdText)
            {
                GetAdText();
                loadedAdText = true;
            }
            else if (!loadedImage)
            {
                GetImage();
                loadedImage = true;

                CheckIfAdIsNew();
            }
        }

        /// <summary>
        /// Runs on the worker's thread, so handlers are invoked off the thread that built the
        /// manager. The new code is kept only in memory until UpdateAdCode writes the file.
        /// </summary>
        private void CheckIfAdIsNew()
        {
            if (!string.IsNullOrEmpty(currentAdCode) && !adCodes.Contains(currentAdCode))
            {
                adCodes.Add(currentAdCode);

                this.OnAdAvailable(this);
            }
        }

        #region Different downloads

        private void GetPrevAds()
        {
            // OpenOrCreate leaves an empty file when none exists; each line holds one code.
            using (FileStream fs = new FileStream(shownAdsPath, FileMode.OpenOrCreate))
            using (StreamReader reader = new StreamReader(fs))
                while (!reader.EndOfStream)
                {
                    string p = reader.ReadLine();
                    if (!adCodes.Contains(p)) adCodes.Add(p);
                }
        }

        private void GetAdText()
        {
            string data = null;
            try
            {
                data = client.DownloadString(string.Format("{0}?product={1}&language={2}", this.adURL, this.product, language));
                // The separator is the literal four characters backslash, r, backslash, n, not a
                // real line break. The parts are code, text, link and image URL; with fewer than
                // four parts, the previous values stay.
                string[] result = data.Split(new string[] { "\\r\\n" }, StringSplitOptions.None);

                if (result.Length >= 4)
                {
                    currentAdCode = Format(result[0]);
                    CurrentAdText = Format(result[1]);
                    CurrentAdURL = Format(result[2]);
                    imageURL = Format(result[3]);
                }
            }
            catch
            {
                // ad data not found on old server or something
            }
        }

        /// <summary>
        /// Maps the marker NONE to an empty string, which later suppresses the event for the code
        /// or skips the image download.
        /// </summary>
        private string Format(string value)
        {
            string result = string.Empty;
            if (value != "NONE")
                result = value;

            return result;
        }

        private void GetImage()
        {
            try
            {
                if (!string.IsNullOrEmpty(imageURL))
                {
                    byte[] imageData = client.DownloadData(imageURL);
                    // Left open: the bitmap reads from its stream for as long as it lives.
                    CurrentAdImage = new Bitmap(new MemoryStream(imageData));
                }
            }
            catch
            {
            }
        }

        #endregion

        public void Dispose()
        {
            if (!isDisposed)
                Dispose(true);

            GC.SuppressFinalize(this);
        }

        bool isDisposed = false;
        /// <summary>
        /// Each resource is released in its own try, so one failure does not skip the rest. A null
        /// CurrentAdImage throws inside its try and is ignored.
        /// </summary>
        private void Dispose(bool disposing)
        {
            isDisposed = true;

            if (disposing)
            {
                try { client.Dispose(); }
                catch { }

                try { worker.Dispose(); }
                catch { }

                try { CurrentAdImage.Dispose(); }
                catch { }

            }
        }

        public void UpdateAdCode()
        {
            WriteAdCodes();
        }

        private void WriteAdCodes()
        {
            // FileMode.Create truncates the file, so it is rewritten with every code in the set,
            // including those loaded at startup.
            using (FileStream fs = new FileStream(shownAdsPath, FileMode.Create))
            using (StreamWriter writer = new StreamWriter(fs))
            {
                foreach (string adcode in adCodes.ToArray())
                    writer.WriteLine(adcode);

                writer.Flush();
            }
        }
    }
}
