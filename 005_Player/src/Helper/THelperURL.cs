/*
 * Builds download URLs for images and minimaps on the same scheme, host and port as the stored
 * server URI, adding the user id for images and a version parameter for both.
 */
using System;
using Message.Animation;
using Message.Avatar;
using Message.Image;
using Message.Map;
using Client.Protocol;
using Message.Sound;

namespace Player.Helper
{
    public class THelperURL
    {
        public static string GetImageURL(int idImageVer)
        {
            Uri uri = TStorageSingleton.GetSingleton().ServerUri;
            string urlWithoutContext = uri.AbsoluteUri.Substring(0, uri.AbsoluteUri.Length - (uri.Query.Length + uri.AbsolutePath.Length));
            string url = urlWithoutContext + "/FileDownloader.ashx?type=img&limit=" + TMsgStructImage.LIMIT_PIXEL + "&id=" + idImageVer + "&user=" + TStorageSingleton.GetSingleton().UserAuth.UserId + TQueryQueue.URL_VERSION_PARAM;
            return url;
        }

        public static string GetMinimapURL(int idMapVer)
        {
            Uri uri = TStorageSingleton.GetSingleton().ServerUri;
            string urlWithoutContext = uri.AbsoluteUri.Substring(0, uri.AbsoluteUri.Length - (uri.Query.Length + uri.AbsolutePath.Length));
            string url = urlWithoutContext + "/FileDownloader.ashx?type=minimap&id=" + idMapVer + TQueryQueue.URL_VERSION_PARAM;
            return url;
        }
    }
}
