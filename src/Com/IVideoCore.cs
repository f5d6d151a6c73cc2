/*
 * Defines the dispatch COM contract of the recognition core and its event surface. In the
 * implementation, the configuration properties at the top may only be set before Initialize. The
 * remaining methods address channels by integer number and drive video, windows and settings.
 * Results reach clients in two ways: a native stdcall function pointer registered through
 * RegisterNumberRecognizedCallback, or the NumberRecognized COM event described by
 * _IVideoCoreEvents, whose handler type is NumberRecognizedHandler.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using Recar2.Algorithms;

namespace Recar2.Com
{
	[Guid("6A339D70-B1CC-426B-ACE9-F23083037357")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IVideoCore : IDisposable
	{
		bool UseIntegratedLogSubsystem { get; set; }
		String LogDirectory { get; set; }
		String ConfigFilename { get; set; }
		int VideoProcessChannelCount { get; set; }
		int VideoOnlyViewChannelCount { get; set; }
		bool ConvertPlateToCapsLatin { get; set; }
		String ImageStoragePath { get; set; }
		bool ImageStorageEnabled { get; set; }

		void Initialize();
		void Dispose();
		/// <summary>
		/// Both arguments are 64-bit so that a native pointer fits on either bitness. The state
		/// value is handed back unchanged inside every result struct.
		/// </summary>
		void RegisterNumberRecognizedCallback([In, MarshalAs(UnmanagedType.FunctionPtr)] Int64 callback, Int64 state);
		IVideoChannel GetVideoChannel(Int32 channel);
		bool VideoChannelExists(Int32 channel);
		void SetVideoSource(Int32 channel);
		void Start();
		void Stop();
		IManualVideoRecordInfo StartVideoRecord(Int32 channel, String filename, Int32 fps = 25);
		void SetMotionState(Int32 channel, Boolean val);
		/// <summary>
		/// data is the address of the frame's pixel buffer, carried as an integer and turned into a
		/// pointer by the implementation.
		/// </summary>
		void DispatchVideoFrame(Int32 channel, Int32 format, Int64 data, Int32 stride, Int32 width, Int32 height);
		void MakeImageSnapshot(Int32 channel, String filename);
		void SetVideoFormsLocked(Boolean value);
		void SetVideoFormsVisible(Boolean isVisibled);
		void SetVideoFormsTopMost(Boolean value);
		DialogResult ShowSetupForm();
		DialogResult ShowAlgSetupForm(Int32 channel);
		void ShowLogForm();
		void HideLogForm();
		void ShowDVRForm();
        void SaveSettings();
        void LoadSettings();
        string[] GetSettingSections();
        string[] GetSettingNames(String section);
        string[] GetSettingDisplayNames(String section);
        String GetSettingDescription(String section, String name);
        object GetSettingValue(string section, String name);
        void SetSettingValue(String section, String name, object value);		
	}

	/// <summary>
	/// The stdcall attribute lets this type also be marshaled as an unmanaged function pointer. It
	/// is the handler type of the implementation's NumberRecognized event.
	/// </summary>
	[ComVisible(false)]
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void NumberRecognizedHandler([In][MarshalAs(UnmanagedType.IDispatch)] IRecarSolution solution);

	[Guid("F7F9C112-69C4-4c40-8CE7-8EBA9DAE4077")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface _IVideoCoreEvents
	{
		/// <summary>
		/// A fixed DispId lets late-bound clients bind the event handler by number.
		/// </summary>
		[DispId(0x60020000)]
		void NumberRecognized([In, MarshalAs(UnmanagedType.IDispatch)] IRecarSolution solution);
	}
}
