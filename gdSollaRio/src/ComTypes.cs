/*
 * Declares managed views of native COM interfaces for persisting to a stream, property pages and
 * their site, property change notification, IUnknown and object siting, plus the PROPPAGEINFO
 * struct that property pages fill in. Every interface is a ComImport declared as
 * InterfaceIsIUnknown, so the order of its members fixes its vtable slots after the IUnknown
 * methods, and reordering or inserting members would send calls to the wrong native method.
 * Members marked PreserveSig hand back the raw return value instead of having the runtime turn a
 * failing HRESULT into an exception.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace gdSollaRio {
	/// <summary>
	/// Exposes IPersistStreamInit.
	/// </summary>
	[ComImport, Guid("7FD52380-4E07-101B-AE2D-08002B2EC713"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		public interface IPersistStreamInit 
	{
		void GetClassID(out Guid classId);
		/// <summary>
		/// PreserveSig lets a caller tell S_OK (dirty) from S_FALSE (clean), since both are success
		/// codes and neither would throw.
		/// </summary>
		[PreserveSig] UInt32 IsDirty();
		void Load(UCOMIStream stm);
		void Save(UCOMIStream stm, [MarshalAs(UnmanagedType.Bool)]Boolean clearDirty);
		UInt64 GetSizeMax();
		void InitNew();
	}


	#region Responsible for standard Property Page interfaces

	/// <summary>
	/// Class that exposes the IPropertyPage methods.
	/// </summary>
	[
		ComImport,
		Guid("B196B28D-BAB4-101A-B69C-00AA00341D07"),
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
	]
	public interface IPropertyPage
	{
		void SetPageSite(IPropertyPageSite site);

		void Activate(IntPtr wndParent, ref Rectangle rect, bool modal);

		void Deactivate();
 
        void GetPageInfo(ref PROPPAGEINFO info);

        /// <summary>
        /// SizeParamIndex=0 makes the marshaler take the array length from count, so count must
        /// match the number of objects passed.
        /// </summary>
        void SetObjects(uint count,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.IUnknown, SizeParamIndex=0), In] object[] objs);

        void Show(uint cmdShow);
                             
        void Move(ref Rectangle rect);

		/// <summary>
		/// Returned raw so that S_FALSE, meaning the page has no unsaved changes, reaches the
		/// caller as a value.
		/// </summary>
		[PreserveSig]
        uint IsPageDirty();
       
        void Apply();
                     
        /// <summary>
        /// The string is marshaled as a UTF-16 pointer in both directions because it is passed by
        /// ref.
        /// </summary>
        void Help([MarshalAs(UnmanagedType.LPWStr)] ref string helpDir);
		
        [PreserveSig]
        uint TranslateAccelerator(ref System.Windows.Forms.Message msg);
	}


	/// <summary>
	/// Exposes the ISpecifyPropertyPages methods.
	/// </summary>
	[
		ComImport,
		Guid("B196B28B-BAB4-101A-B69C-00AA00341D07"),
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
	]
	public interface ISpecifyPropertyPages
	{
		void GetPages(ref CAUUID pages);
	}


    /// <summary>
    /// Sequential layout keeps the fields in the native declaration order, and by COM convention cb
    /// holds the size of the struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential), ComVisible(false)]
    public struct PROPPAGEINFO {

		public uint cb;

        /// <summary>
        /// The text fields are raw pointers, so the marshaler neither allocates nor frees them and
        /// whoever fills the struct supplies the memory.
        /// </summary>
        public IntPtr szTitle;

        public System.Drawing.Size size;

        public IntPtr szDocString;

		public IntPtr szHelpFile;

        public uint dwHelpContext;
    }
	
	/// <summary>
	/// Implements the IPropertyPageSite methods.
	/// </summary>
	[
		ComImport,
		Guid("B196B28C-BAB4-101A-B69C-00AA00341D07"),
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
	]
	public interface IPropertyPageSite
	{
		void OnStatusChange(uint dwFlags);
		
		void GetLocaleID(out uint LocaleID);
		
		void GetPageContainer(
			[MarshalAs(UnmanagedType.IUnknown)] out Object objs);

		[PreserveSig]
		uint TranslateAccelerator(ref System.Windows.Forms.Message msg);
	}

	/// <summary>
	/// Exposes the IPropertyNotifySink methods.
	/// </summary>
	[
		ComImport, 
		Guid("9BFBBC02-EFF1-101A-84ED-00AA00341D07"),
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
	]
	public interface IPropertyNotifySink
	{
		[PreserveSig]
		int OnChanged(int dispId);
		
		[PreserveSig]
		int OnRequestEdit(int dispId);
	}

	#endregion Responsible for standard Property Page interfaces
	#region Responsible for ObjectSafety

	/// <summary>
	/// Exposes methods of the IUnknown interface.
	/// </summary>
	[ComImport, Guid("00000000-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

		public interface IUnknown 
	{
		void QueryInterface([MarshalAs(UnmanagedType.IUnknown)] out Object obj);
	
		/// <summary>
		/// Returns the reference count as a plain number rather than an HRESULT.
		/// </summary>
		[PreserveSig]
		UInt32 AddRef();
		[PreserveSig]
		UInt32 Release();
	}

	/// <summary>
	/// Implements the IObjectWithSite methods.
	/// </summary>
	[
		ComImport,
		Guid("fc4801a3-2ba9-11cf-a229-00aa003d7352"),
		InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
	]
	public interface IObjectWithSite
	{
		void SetSite([MarshalAs(UnmanagedType.IUnknown)] Object site);
		void GetSite(ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out Object site);
	}
	#endregion
}
