/*
 * Downloads one URL to a file on a thread-pool task, streaming 1 KB chunks and reporting progress,
 * success, retry and cancel through a single callback. A failed attempt is reported, followed by a
 * pause of about one second, and then the whole request restarts and the file is recreated from
 * zero, with no limit on attempts. StopDownload only sets a flag that the task checks between
 * reads and during the pause, so cancellation takes effect at the next check.
 */
using System.Net;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

public class DownloadThread
{
	private bool isStoped;
	private DownloadState mState = DownloadState.DOWNLOADING;
	private Task mTask;


    /// <summary>
    /// Invoked on the task's thread, not the UI thread, so a handler that touches WPF controls has
    /// to go through a Dispatcher.
    /// </summary>
    public delegate void UIThreadDelegate(long cur, long total, DownloadUpdateState isFinish);
    private UIThreadDelegate mDownloadedBytes;

	public long curDownloadBytes;

	public long totalDownloadBytes;

	/// <summary>
	/// NOT_START until BeginDownload runs, STOPING from the moment StopDownload is called, even
	/// after completion, and otherwise DOWNLOADING or FINISHED.
	/// </summary>
	public DownloadState downloadState
	{
		get
		{
			if (mTask == null)
			{
				return DownloadState.NOT_START;
			}
			if (isStoped && mTask != null)
			{
				return DownloadState.STOPING;
			}
			return mState;
		}
	}

	public void StopDownload()
	{
		isStoped = true;
	}

	/// <summary>
	/// Assigned to ServicePointManager, which is process-wide, so it applies to every
	/// HttpWebRequest in the program; a certificate passes only with no policy errors.
	/// </summary>
	private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
	{
		return sslPolicyErrors == SslPolicyErrors.None;
	}

	public void BeginDownload(string URL, string filename, UIThreadDelegate downloadedBytes)
	{
		// The callback is replaced even when a task already exists, so a second call only
		// redirects the reports of the running download.
		mDownloadedBytes = downloadedBytes;
		if (mTask != null)
		{
			return;
		}
		mState = DownloadState.DOWNLOADING;
		mTask = Task.Run(delegate
		{
			Stream responseStream = null;
			Stream fileStream = null;
			while (true)
			{
				try
				{
					ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
					HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
					HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
					// ContentLength is -1 when the server sends no length, and progress reports
					// pass it on unchanged.
					totalDownloadBytes = httpWebResponse.ContentLength;
					responseStream = httpWebResponse.GetResponseStream();
					fileStream = new FileStream(filename, FileMode.Create);
					long downloaded = 0L;
					byte[] buffer = new byte[1024];
					int read = responseStream.Read(buffer, 0, buffer.Length);
					if (isStoped)
					{
						fileStream.Close();
						responseStream.Close();
						OnCancelTask();
					}
					else
					{
						while (read > 0)
						{
							downloaded += read;
							fileStream.Write(buffer, 0, read);
							curDownloadBytes = downloaded;
							if (isStoped)
							{
								OnCancelTask();
								fileStream.Close();
								responseStream.Close();
								return;
							}
							read = responseStream.Read(buffer, 0, buffer.Length);
							if (isStoped)
							{
								OnCancelTask();
								fileStream.Close();
								responseStream.Close();
								return;
							}
							// Sent after the next read with the bytes written so far; the final
							// count arrives with DOWNLOAD_SUC, where total equals the bytes
							// received.
							mDownloadedBytes?.Invoke(downloaded, totalDownloadBytes, DownloadUpdateState.UPDATE_PROGRESS);
						}
						fileStream.Close();
						responseStream.Close();
						mState = DownloadState.FINISHED;
						mDownloadedBytes?.Invoke(downloaded, downloaded, DownloadUpdateState.DOWNLOAD_SUC);
					}
				}
				catch (Exception)
				{
					// The streams of the failed try are closed, so the retry can open the file again.
					fileStream?.Close();
					responseStream?.Close();
					mDownloadedBytes?.Invoke(0L, 0L, DownloadUpdateState.DOWNLOAD_ERROR_RETRY);
					for (int i = 0; i < 100; i++)
					{
						Thread.Sleep(10);
						if (isStoped)
						{
							if (fileStream != null)
							{
								fileStream.Close();
								responseStream.Close();
							}
							OnCancelTask();
							return;
						}
					}
					if (isStoped)
					{
						if (fileStream != null)
						{
							fileStream.Close();
							responseStream.Close();
						}
						OnCancelTask();
						break;
					}
					continue;
				}
                break;
			}
		});
	}

	private void OnCancelTask()
	{
		mDownloadedBytes?.Invoke(0L, 0L, DownloadUpdateState.CANCEL_SUC);
	}
}
