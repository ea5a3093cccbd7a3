public enum DownloadState
{
    /// <summary>
    /// Not yet started.
    /// </summary>
    NOT_START,     //未启动下载
    DOWNLOADING,   //下载中
    STOP,          //暂停下载
    FINISHED,      //下载完成
    /// <summary>
    /// Only a step inside the stop flow, with no business meaning.
    /// </summary>
    STOPING,       //正在停止下载(下载流程的标记，没有业务含义)
}

public enum DownloadUpdateState
{
    UPDATE_PROGRESS,        //更新进度条
    DOWNLOAD_ERROR_RETRY,   //下载错误重试
    CANCEL_SUC,
    DOWNLOAD_SUC,
}
