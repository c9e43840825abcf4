/*
 * Parses UTF-8 text into an XmlDocument with external references disabled. It does this inline
 * through getXmlDocument or on a background job through ExecuteAction.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using UnityEngine;

public class LoadXmlStream : ILoadStreamingAssets
{

    public static XmlDocument getXmlDocument(string str)
    {
        XmlDocument xmlDoc = new XmlDocument();

        xmlDoc.XmlResolver = null;  //XMLファイル内の外部参照を禁止
        // Null input returns an empty XmlDocument without parsing.
        if (str != null)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(str);
            MemoryStream ms = new MemoryStream(buffer);
            ms.Flush();
            ms.Position = 0;

            xmlDoc.Load(ms);
        }
        return xmlDoc;
    }
    protected override void ExecuteAction<T>(System.Action<T> callback, string str)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;  //XMLファイル内の外部参照を禁止

        var result = new ThreadAction.ThreadResult(wwwFactoryCache.filename);
        result.checkItem = true;
        // The document is built outside the job, and the job only loads into it and stores it in
        // result.item.
        result.job = () =>
        {
            if (str != null)
            {
                byte[] buffer = Encoding.UTF8.GetBytes(str);
                MemoryStream ms = new MemoryStream(buffer);
                ms.Flush();
                ms.Position = 0;

                xmlDoc.Load(ms);
            }
            result.item = xmlDoc;
        };

        ThreadAction.StartCoroutineAsync(typeof(LoadXmlStream), result.job, callback, ref result);
    }
    protected override void ExecuteAction<T>(System.Action<T> callback, System.Action<string> onerror, WWW www)
    {
        // A null www becomes an empty string rather than null, so it still reaches xmlDoc.Load
        // instead of the null skip.
        ExecuteAction<T>(callback, www == null ? string.Empty : www.text);
    }
}
