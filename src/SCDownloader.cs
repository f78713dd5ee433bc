/*
 * Downloads one URL into a file under the app's persistent data folder on a background thread, and
 * can resume a broken download with an HTTP range request. StartDownloadFile records the URL and
 * file name and starts a worker. The worker writes into the file name plus ".downloadtemp" and
 * renames it to the final name only when the byte count reaches the expected total. The worker
 * writes the flag and length fields that the polling properties read, so callers poll bDownloading
 * until it is false and then read bDownloadComplete and strError. The first instance constructed
 * also installs a process-wide certificate check.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

public class SCDownloader
{
    /// <summary>
    /// Suffix for the partial file. If this file exists when a download starts, the worker resumes
    /// from its end.
    /// </summary>
    const string m_strTempFileLast = ".downloadtemp";
    bool m_bDownloading = false;
    bool m_bDownloadComplete = false;
    FileStream m_fileStream = null;
    /// <summary>
    /// Bytes on disk for this download, including any resumed part. It is refreshed after every
    /// chunk.
    /// </summary>
    long m_nFileLength = 0;
    string m_strUrl = string.Empty;
    string m_strFileName = string.Empty;
    string m_strDataPath = string.Empty;
    /// <summary>
    /// Starts at 1, not 0, so a percent read before the response headers arrive divides by 1.
    /// </summary>
    long m_nFileMax = 1;
    string m_strError = string.Empty;

    /// <summary>
    /// Shared by all instances, so only the first constructor call replaces the global callback.
    /// </summary>
    static bool s_bInitialized = false;

    public SCDownloader()
    {
        if (s_bInitialized == false)
        {
            // The ServicePointManager callback applies to every HTTPS request in the process, not
            // only to this downloader's requests.
            ServicePointManager.ServerCertificateValidationCallback = Validator;
            s_bInitialized = true;
        }
        // The file name is later appended directly to this path, with no separator added.
        m_strDataPath = Application.persistentDataPath + "//";
    }

    /// <summary>
    /// Accepts a certificate that has no policy errors, or any certificate whose subject contains
    /// one fixed host name. Any other certificate has each chain status entry logged and is
    /// rejected.
    /// </summary>
    public static bool Validator(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        if (sslPolicyErrors == SslPolicyErrors.None)
            return true;

        if (certificate.Subject.Contains("dl.dropboxusercontent.com"))
        {
            return true;
        }

        for (int i = 0; i < chain.ChainStatus.Length; i++)
        {
            Debug.Log("Chain Status - " + chain.ChainStatus[i].Status.ToString() + " - " + chain.ChainStatus[i].StatusInformation);
        }

        return false;
    }

    ~SCDownloader()
    {
    }

    /// <summary>
    /// Refuses while the worker runs, so its fields are not cleared underneath it, and returns
    /// false in that case. The URL and file name are kept.
    /// </summary>
    public bool Reset()
    {
        if (m_bDownloading == false)
        {
            m_fileStream = null;
            m_nFileMax = 1;
            m_nFileLength = 0;
            m_bDownloadComplete = false;
            m_strError = string.Empty;
            return true;
        }
        return false;
    }

    /// <summary>
    /// A true result means the worker was started, not that the download succeeded. A call made
    /// while a download is running returns false and changes nothing.
    /// </summary>
    public bool StartDownloadFile(string strURL, string strFileName)
    {
        if (m_bDownloading == true)
            return false;
        Reset();

        m_strUrl = strURL;
        m_strFileName = strFileName;

        DownloadFile();

        return true;
    }

    void DownloadFile()
    {
        m_bDownloadComplete = false;
        // Set on the caller's thread before the worker starts, so a poll made right after
        // StartDownloadFile already sees true.
        m_bDownloading = true;

        System.Threading.Thread thread;
        thread = new System.Threading.Thread(DownloadFileProc);
        thread.Start();
    }

    void DownloadFileProc()
    {
        m_fileStream = null;
        long nCurrentDownloadingFileSize = 0;
        Debug.Log("Start Downloading");
        if (Directory.Exists(m_strDataPath) == false)
        {
            Directory.CreateDirectory(m_strDataPath);
        }

        string fullPath = m_strDataPath + m_strFileName;
        Debug.Log("full path = " + fullPath);

        // An existing final file counts as complete, with no request and no size check.
        if (File.Exists(fullPath) == true)
        {
            Debug.Log("File Exist - Return");
            m_bDownloadComplete = true;
            m_bDownloading = false;
            return;
        }

        try {
            if (File.Exists(fullPath + m_strTempFileLast) == true)
            {
                Debug.Log("File Exist - Loading");
                // Resume case: OpenWrite opens at offset 0, so seeking by the current length moves
                // to the end. Example: a 3000-byte temp file gives an offset of 3000 and a request
                // for bytes 3000 onward.
                m_fileStream = File.OpenWrite(fullPath + m_strTempFileLast);
                nCurrentDownloadingFileSize = m_fileStream.Length;
                m_fileStream.Seek(nCurrentDownloadingFileSize, SeekOrigin.Current);
            }
            else
            {
                Debug.Log("File Create");
                // FileMode.Create truncates any existing file of that name.
                m_fileStream = new FileStream(fullPath + m_strTempFileLast, FileMode.Create);
            }
        }
        catch (System.Exception e)
        {
            // On a file error, complete stays false and the message is kept for strError.
            m_bDownloading = false;
            m_strError = e.Message;
            Debug.Log("Stream Exception : " + e.Message);
            return;
        }
        
        WebResponse fileResponse = null;
        try {
            HttpWebRequest fileRequest = WebRequest.Create(m_strUrl) as HttpWebRequest;
            
            if (nCurrentDownloadingFileSize > 0)
            {
                // Asks the server for only the bytes from the resume offset to the end.
                fileRequest.AddRange((int)nCurrentDownloadingFileSize);
            }
            
            fileResponse = fileRequest.GetResponse();
            Stream receiveStream = fileResponse.GetResponseStream();
            
            if (nCurrentDownloadingFileSize > 0 && ((HttpWebResponse)fileResponse).StatusCode != HttpStatusCode.PartialContent)
            {
                // the server sent the whole file, not the rest: start the part again
                m_fileStream.SetLength(0);
                nCurrentDownloadingFileSize = 0;
            }
            
            // The expected total is the resumed bytes plus the body length: 3000 resumed bytes and
            // a 7000-byte body give 10000. An unknown length (zero or -1) leaves the total at 1
            // until the body ends.
            m_nFileMax = fileResponse.ContentLength > 0 ? nCurrentDownloadingFileSize + (int)fileResponse.ContentLength : 1;
            
            Debug.Log("Download File Max - " + m_nFileMax);
            
            byte[] bytes = new byte[512];
            int readCount = receiveStream.Read(bytes, 0, 512);
            
            // Read returns 0 only at the end of the body. The length is updated after each write,
            // so progress moves while the loop runs.
            while (readCount > 0)
            {
                m_fileStream.Write(bytes, 0, readCount);
                m_nFileLength = m_fileStream.Length;
                
                readCount = receiveStream.Read(bytes, 0, 512);
            }
            
            // When the server gave no length, whatever arrived is taken as the whole file, so the
            // download counts as complete.
            if (fileResponse.ContentLength <= 0)
            {
                m_nFileMax = m_nFileLength;
            }
            // A short body leaves the temp file in place, so the next StartDownloadFile resumes
            // from it.
            m_bDownloadComplete = m_nFileLength == m_nFileMax;
            
            m_fileStream.Flush();
            m_fileStream.Close();
            m_fileStream = null;
            
            if (m_bDownloadComplete)
            {
                // The rename happens only after the stream is closed, because the temp file is
                // held open until then.
                File.Move(fullPath + m_strTempFileLast, fullPath);
            }
        }
        catch(System.Exception e)
        {
            if (fileResponse == null && e is WebException)
            {
                // A WebException can carry the server's response; taking it here lets the close
                // below release it.
                fileResponse = ((WebException)e).Response;
            }
            // Counts as complete only if the bytes written before the failure already equal the
            // expected total.
            m_bDownloadComplete = m_nFileLength == m_nFileMax;
            if (m_fileStream != null)
            {
                m_fileStream.Close();
                m_fileStream = null;
            }
            m_strError = e.Message;
            Debug.Log("DownloadFile Exception : " + e.Message);
            m_bDownloading = false;
        }
        
        if (fileResponse != null)
        {
            fileResponse.Close();
        }
        // Cleared after bDownloadComplete and strError are final, so a caller waiting on this flag
        // reads settled results.
        m_bDownloading = false;
    }

    public bool bDownloadComplete
    {
        get
        {
            return m_bDownloadComplete;
        }
    }

    public bool bDownloading
    {
        get
        {
            return m_bDownloading;
        }
    }

    public float fDownloadPercent
    {
        get
        {
            // Returns a fraction, not a percentage: 2500 of 10000 bytes gives 0.25.
            return (1.0f * nFileLength) / nMaxFileLength;
        }
    }

    public long nMaxFileLength
    {
        get
        {
            // Guards against a non-positive total, so the division above never divides by zero.
            return m_nFileMax > 0 ? m_nFileMax : 1;
        }
    }

    public long nFileLength
    {
        get
        {
            return m_nFileLength;
        }
    }

    public string strError
    {
        get
        {
            return m_strError;
        }
    }
}
