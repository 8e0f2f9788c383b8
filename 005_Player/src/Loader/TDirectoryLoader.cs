/*
 * Loads directory pages with the generic loader, using one string key per combination of directory
 * id, page index and asset filter. The public overloads take these three values and encode them
 * into the key. SendLoadMessage and SendEvent decode the key again to build the request or the
 * callback arguments. ClearCache_IFN for a directory id drops every cached page and filter of that
 * directory.
 */
using Client;
using Client.Loader;
using Common.Generic;
using Common.World;
using Message.Directory;
using System.Text;
using Common;
using Common.Helper;
using System;

namespace Player.Loader
{
    public class TDirectoryLoader : TGenericLoader<TMessageGetDirectory, IOnDirectoryLoaded, string>
    {
        protected override string GetDebugTitle() { return "Directory"; }

        /// <summary>
        /// The key has the form idVer_page_filter. For example, id 12 and page 3 give "12_3_"
        /// followed by the UTF-8 text of the serialized filter.
        /// </summary>
        private string ConvertIdVerAndPageToString(int idVer, int page, TAssetFilter assetFilter)
        {
            byte[] byteAssetFilter = THelperSerialize.Serialize(assetFilter, false);
            return idVer + "_" + page +"_"+ Encoding.UTF8.GetString(byteAssetFilter, 0, byteAssetFilter.Length);
        }

        /// <summary>
        /// Only the first two underscores separate fields, so the filter text after them may itself
        /// contain underscores.
        /// </summary>
        private void ConvertStringToIdVerAndPage(string s, out int idVer, out int page, out TAssetFilter assetFilter)
        {
            int separatorIndex = s.IndexOf('_');
            int deuxiemeSeprator = s.IndexOf('_', separatorIndex + 1);
            string sIdVer = s.Substring(0, separatorIndex);
            idVer = Convert.ToInt32(sIdVer);
            string sPage = s.Substring(separatorIndex + 1, deuxiemeSeprator - (separatorIndex + 1));
            page = Convert.ToInt32(sPage);
            string sAssetFilter = s.Substring(deuxiemeSeprator + 1);
            assetFilter = THelperSerialize.Deserialize<TAssetFilter>(Encoding.UTF8.GetBytes(sAssetFilter), false);
        }

        protected override void SendLoadMessage(string idVerAndPage, IOnMessageReceived onMessageReceived)
        {
            int idVer;
            int page;
            TAssetFilter assetFilter;
            ConvertStringToIdVerAndPage(idVerAndPage, out idVer, out page, out assetFilter);
            TMessageGetDirectory messageGetDirectory = new TMessageGetDirectory();
            messageGetDirectory.Id = idVer;
            messageGetDirectory.PageIndice = page;
            messageGetDirectory.AssetFilter = assetFilter;
            TStorageSingleton.GetSingleton().SendDataAsync(onMessageReceived, messageGetDirectory);
        }

        protected override void SendEvent(IOnDirectoryLoaded onLoaded, string idVerAndPage)
        {
            int idVer;
            int page;
            TAssetFilter assetFilter;
            ConvertStringToIdVerAndPage(idVerAndPage, out idVer, out page, out assetFilter);
            onLoaded.OnDirectoryLoaded(idVer, page, assetFilter);
        }

        protected override void AfterCacheInitialized(string idVerAndPage) { }

        public void OnCacheLoaded(TMessageGetDirectory messageGetDirectory, int idVer, int page, TAssetFilter assetFilter)
        {
            OnCacheLoaded(messageGetDirectory, ConvertIdVerAndPageToString(idVer, page, assetFilter));
        }

        /// <summary>
        /// Returns null until the page is loaded, and registers the listener so it is called once
        /// OnCacheLoaded stores the page.
        /// </summary>
        public TMessageGetDirectory GetCacheElement_IFP(int idDirectory, int pageIndice, TAssetFilter assetFilter, IOnDirectoryLoaded onDirectoryLoaded)
        {
            return GetCacheElement_IFP(ConvertIdVerAndPageToString(idDirectory, pageIndice, assetFilter), onDirectoryLoaded);
        }

        public void ClearCache_IFN(int idDirectory)
        {
            // Matching keys are collected first and removed in a second loop, so the cache is not
            // changed while its keys are being enumerated.
            TList<TPair<int, TAssetFilter>> liste = new TList<TPair<int, TAssetFilter>>();
            foreach (string idWithPage in m_Cache.Keys)
            {
                // The trailing underscore stops id 1 from matching keys of directory 12 such as
                // "12_0_...".
                if (idWithPage.StartsWith(idDirectory + "_"))
                {
                    int idDirectory2;
                    int page;
                    TAssetFilter assetFilter;
                    ConvertStringToIdVerAndPage(idWithPage, out idDirectory2, out page, out assetFilter);
                    liste.Add(new TPair<int, TAssetFilter>(page, assetFilter));
                }
            }
            foreach (TPair<int, TAssetFilter> pair in liste)
            {
                // Rebuilds each key from the parsed page and filter and calls the generic
                // ClearCache_IFN, which removes it only if present.
                ClearCache_IFN(ConvertIdVerAndPageToString(idDirectory, pair.First, pair.Second));
            }
        }
    }
}
