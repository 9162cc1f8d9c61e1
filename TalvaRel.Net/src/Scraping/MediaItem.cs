/*
 * Holds one scraped media entry (type, URL, title, size) and converts a list of entries to XML
 * bytes. Title and URL are cleaned of common HTML entities and trailing backslashes when set
 * through their properties; Width and Height are stored as given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace TalvaRel.Net.Scraping
{
    [Serializable]
    public class MediaItem
    {
        MediaTypes m_mediaType;
        string m_fileUrl;
        string m_width;
        string m_height;
        string m_title;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to build items.
        /// </summary>
        public MediaItem()
        { }

        /// <summary>
        /// The url argument is stored as given; only the URL setter runs CleanStr on it.
        /// </summary>
        public MediaItem(MediaTypes type, string url, string title, string width, string height)
        {
            m_mediaType = type;
            m_fileUrl = url;
            m_title = CleanStr(title);
            m_width = width;
            m_height = height;
        }

        public MediaTypes MediaType
        {
            get
            { return m_mediaType; }
            set
            { m_mediaType = value; }
        }

        public string Title 
        { get 
            { 
                return m_title; 
            }
            set
            {
                m_title = CleanStr(value);
            }    
        }

        public string Width
        {
            get
            { return m_width; }
            set
            { m_width = value; }
        }

        public string Height
        {
            get
            { return m_height; }
            set
            { m_height = value; }
        }

        public string URL 
        { 
            get 
            { return m_fileUrl; }
            set
            { m_fileUrl = CleanStr(value); }
        }

        /// <summary>
        /// Decodes a few HTML entities and trims trailing backslashes; null or empty gives "", so
        /// Title and URL are never null after setting.
        /// </summary>
        public static string CleanStr(string str)
        {
            if (String.IsNullOrEmpty(str))
                return "";

            return str.
                Replace("&nbsp;", " ").
                Replace("&lt;", "<").
                Replace("&gt;", ">").
                Replace("&amp;", "&").
                Replace("&quot;", "\"").
                Replace(@"\u003d", @"=").
                TrimEnd(new char[] { @"\".ToCharArray()[0] });
        }

        /// <summary>
        /// Returns null rather than an empty XML document for a null or empty list; otherwise it
        /// returns the XML bytes of the whole list.
        /// </summary>
        public static byte[] Serialize(List<MediaItem> mediaItems)
        {
            if (mediaItems == null || mediaItems.Count == 0)
                return null;

            XmlSerializer serializer = new XmlSerializer(typeof(List<MediaItem>));
            MemoryStream ms = new MemoryStream();
            serializer.Serialize(ms, mediaItems);
            return ms.ToArray();
        }

        /// <summary>
        /// Adds only fields that are not empty, each trimmed; for example "[Type] X [Title] Clip
        /// [URL] u", with the type name shown as X.
        /// </summary>
        public override string ToString()
        {
            string str = "[Type] " + this.MediaType.ToString();
            if (!String.IsNullOrEmpty(this.Title))
                str += " [Title] " + this.Title.Trim();
            if (!String.IsNullOrEmpty(this.Width))
                str += " [Width] " + this.Width.Trim();
            if (!String.IsNullOrEmpty(this.Height))
                str += " [Height] " + this.Height.Trim();
            if (!String.IsNullOrEmpty(this.URL))
                str += " [URL] " + this.URL.Trim();
            return str;
        }
    }
}
