/*
 * Reports errors while this component is alive by listening to Unity's log stream. Each Exception
 * or Error entry is packed with the message, stack trace, app version and device details and sent
 * as JSON by a coroutine.
 */
using UnityEngine;

public class ExceptionHandler : MonoBehaviour
{
    private string _reportUrl;

    #region Unity Messages

    private void Awake()
    {
        // The handler is removed in OnDestroy, so a destroyed handler stops reporting.
        Application.logMessageReceived += _handleUnityLog;
    }

    private void OnDestroy()
    {
        Application.logMessageReceived -= _handleUnityLog;
    }

    #endregion

	private void _handleUnityLog(string logString, string stackTrace, LogType type)
	{
		// Warning, Log and Assert entries are ignored.
		if(type == LogType.Exception  || type == LogType.Error)
		{
			UnityExceptionDetail detail = new UnityExceptionDetail ()
			{
				ProductName = Application.productName,
				Message = logString,
				StatckTrace = stackTrace,
				Platform = Application.platform.ToString (),
				ReportTime = System.DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss"),
				Version = Application.version,
				DeviceIdentity = SystemInfo.deviceUniqueIdentifier,
				DeviceModel = SystemInfo.deviceModel,
				DeviceType = SystemInfo.deviceType.ToString(),
				DeviceName = SystemInfo.deviceName,
				OperationSystem = SystemInfo.operatingSystem
			};

			StartCoroutine (NetworkHelper.HttpSendJson ("http://reports.example:2333/es", detail));
		}
	}


	public class UnityExceptionDetail
	{
		public string ProductName;
		public string Message;
		public string StatckTrace;
		public string Platform;
		public string ReportTime;
		public string Version;
		public string DeviceIdentity;

		public string DeviceModel;
		public string DeviceType;
		public string DeviceName;
		public string OperationSystem;

	}
}
