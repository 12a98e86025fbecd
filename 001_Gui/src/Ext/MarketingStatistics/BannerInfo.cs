/*
 * Holds one marketing banner: its landing, store and image URLs, its display format, the
 * downloaded texture, and a flag saying whether that texture was obtained.
 */
using System;
using UnityEngine;

namespace Ext.MarketingStatistics
{
    public class BannerInfo
    {
        public enum BannerFormat
        {
            Standard,
            Popup
        }
        public string LandingUrl { get; protected set; }
        public string ImageUrl { get; protected set; }
        public string StoreUrl { get; protected set; }

        public BannerInfo(string landingUrl, string storeUrl, string imageUrl, string format)
        {
            LandingUrl = landingUrl;
            ImageUrl = imageUrl;
            StoreUrl = storeUrl;
            // Only "standard", in any letter case, gives Standard; null, empty or any other text
            // gives Popup.
            Format = string.Equals(format, "standard", StringComparison.OrdinalIgnoreCase)
                         ? BannerFormat.Standard
                         : BannerFormat.Popup;
            wasDownloaded = false;
        }

        /// <summary>
        /// Lets the caller set wasDownloaded without supplying a texture; BannerTexture stays null.
        /// </summary>
        public BannerInfo(string landingUrl, string storeUrl, string imageUrl, string format, bool forceDownloaded) : this(landingUrl, storeUrl, imageUrl, format)
        {
            wasDownloaded = forceDownloaded;
        }

        public ITextureProvider BannerTexture { get; protected set; }
        public BannerFormat Format { get; protected set; }
        public bool wasDownloaded { get; protected set; }

        /// <summary>
        /// A null texture leaves both the texture and the flag unchanged and returns false.
        /// Otherwise the texture is wrapped in a provider named "banner_texture" and the banner
        /// counts as downloaded.
        /// </summary>
        public bool SetBannerTexture(Texture2D tex)
        {
            if (tex != null)
            {
                BannerTexture = new TrivialTextureProvider(tex, "banner_texture");
                wasDownloaded = true;
                return true;
            }
            return false;
        }

        public void SetDownloaded(bool flag)
        {
            wasDownloaded = flag;
        }

        /// <summary>
        /// GameSettings.DeleteBanner runs even when no texture was set, and wasDownloaded keeps its
        /// value.
        /// </summary>
        public void ReleaseTexture()
        {
            if (BannerTexture != null)
            {
                BannerTexture.Unload();
                BannerTexture = null;
            }
            GameSettings.DeleteBanner();
        }

        /// <summary>
        /// Builds JSON through LitJson, so the values are escaped (a null URL as "") and
        /// wasDownloaded prints as true or false.
        /// </summary>
        public override string ToString()
        {
            return LitJson.JsonMapper.ToJson(new System.Collections.Generic.Dictionary<string, object> {
                { "landing_url", LandingUrl ?? string.Empty }, { "store_url", StoreUrl ?? string.Empty }, { "image_url", ImageUrl ?? string.Empty },
                { "format", Format.ToString() }, { "was_downloaded", wasDownloaded } });
        }
    }
}
