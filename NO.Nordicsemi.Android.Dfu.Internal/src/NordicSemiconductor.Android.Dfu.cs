/*
 * Lets managed code create and call objects from a Java library through JNI. The library pieces
 * covered are a filtering input stream that reads data as packets and reports its size, a factory
 * that returns a scanner, two scanner classes, and the scanner interface with its invoker. Each
 * class keeps a static JniPeerMembers table tied to a Java class name. Constructors create the
 * Java object and adopt its handle. Each virtual method turns its arguments into JNI values, calls
 * the Java method by name plus signature, and copies arrays back. Calls arriving from Java enter
 * through static n_ methods, whose delegates are named in the Register attributes, and those
 * methods forward to the managed virtual methods.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Interop;
using System.IO;

namespace NO.Nordicsemi.Android.Dfu.Internal
{
	[global::Android.Runtime.RegisterAttribute("no/nordicsemi/android/dfu/internal/HexInputStream", DoNotGenerateAcw=true)]
	public class HexInputStream : global::Java.IO.FilterInputStream
	{
		/// <summary>
		/// Ties this type to the Java class by its JNI name. Every handle lookup, constructor and
		/// method call below goes through this table, so the name must match the Java class
		/// exactly.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers("no/nordicsemi/android/dfu/internal/HexInputStream", typeof (HexInputStream));
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}
		/// <summary>
		/// This property and ThresholdType report the Java class and managed type this binding
		/// declares. The runtime compares them against an instance's actual type when deciding how
		/// to dispatch calls.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		protected override global::System.Type ThresholdType {
			get {
				return _members.ManagedPeerType;
			}
		}
		/// <summary>
		/// Used when wrapping a Java object that already exists; transfer says whether this wrapper
		/// takes over the reference it is given.
		/// </summary>
		protected HexInputStream (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
		[global::Android.Runtime.Register (".ctor", "([BI)V", "")]
		public unsafe HexInputStream (byte[] data, int mbrSize) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java object exists, so creating a second one
			// is skipped.
			if (Handle != IntPtr.Zero)
				return;
			// Copies the managed bytes into a new Java byte array held as a local reference.
			IntPtr native_data = JNIEnv.NewArray (data);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_data);
				__args [1] = new JniArgumentValue (mbrSize);
				// The start call yields the new Java object's reference, which becomes this
				// instance's handle before the finish call completes construction with the same
				// two arguments.
				var __r = _members.InstanceMethods.StartCreateInstance ("([BI)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("([BI)V", this, __args);
			} finally {
				// Any changes the Java constructor made to the array are copied back into data
				// before the local reference is freed. This runs in finally, so it also happens
				// when construction throws, and it is skipped for null data.
				if (data != null) {
					JNIEnv.CopyArray (native_data, data);
					JNIEnv.DeleteLocalRef (native_data);
				}
				// Keeps the managed array reachable until the native work on it is over.
				GC.KeepAlive (data);
			}
		}

		[global::Android.Runtime.Register (".ctor", "(Ljava/io/InputStream;I)V", "")]
		public unsafe HexInputStream (global::System.IO.Stream @in, int mbrSize) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;
			// Wraps the managed Stream as a Java InputStream, returned as a local reference.
			IntPtr native_in = global::Android.Runtime.InputStreamAdapter.ToLocalJniHandle (@in);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_in);
				__args [1] = new JniArgumentValue (mbrSize);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/io/InputStream;I)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/io/InputStream;I)V", this, __args);
			} finally {
				// The local reference to the wrapped stream is released whether or not
				// construction succeeds.
				JNIEnv.DeleteLocalRef (native_in);
				GC.KeepAlive (@in);
			}
		}
		/// <summary>
		/// Cached delegate for the readPacket callback. It is built once, on first request, and
		/// reused afterwards.
		/// </summary>
		static Delegate cb_readPacket_arrayB;
#pragma warning disable 0169
		/// <summary>
		/// Named as the connector in ReadPacket's Register attribute, so the runtime asks this
		/// method for the delegate that routes Java calls of readPacket into managed code.
		/// </summary>
		static Delegate GetReadPacket_arrayBHandler ()
		{
			if (cb_readPacket_arrayB == null)
				cb_readPacket_arrayB = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, int>) n_ReadPacket_arrayB);
			return cb_readPacket_arrayB;
		}

		/// <summary>
		/// Entry point for a call coming from Java. It finds the managed peer and copies the Java
		/// array into a managed array. It then runs ReadPacket and copies the array back, so bytes
		/// written by a managed override reach the Java caller.
		/// </summary>
		static int n_ReadPacket_arrayB (IntPtr jnienv, IntPtr native__this, IntPtr native_buffer)
		{
			var __this = global::Java.Lang.Object.GetObject<NO.Nordicsemi.Android.Dfu.Internal.HexInputStream> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			byte[] buffer = (byte[]) JNIEnv.GetArray (native_buffer, JniHandleOwnership.DoNotTransfer, typeof (byte));
			int __ret = __this.ReadPacket (buffer);
			if (buffer != null)
				JNIEnv.CopyArray (buffer, native_buffer);
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Passes a copy of buffer to the Java readPacket and returns its int result. Whatever Java
		/// writes into its copy is moved back into buffer.
		/// </summary>
		[global::Android.Runtime.Register ("readPacket", "([B)I", "GetReadPacket_arrayBHandler")]
		public virtual unsafe int ReadPacket (byte[] buffer)
		{
			IntPtr native_buffer = JNIEnv.NewArray (buffer);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_buffer);
				// The lookup key combines the method name and its JNI signature: one byte array
				// in, int out.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("readPacket.([B)I", this, __args);
				return __rm;
			} finally {
				// The copy-back sits in finally, so buffer reflects Java's writes even if the call
				// throws. With a null buffer there is nothing to copy or free.
				if (buffer != null) {
					JNIEnv.CopyArray (native_buffer, buffer);
					JNIEnv.DeleteLocalRef (native_buffer);
				}
				GC.KeepAlive (buffer);
			}
		}

		/// <summary>
		/// Cached delegate for sizeInBytes, created on first request.
		/// </summary>
		static Delegate cb_sizeInBytes;
#pragma warning disable 0169
		static Delegate GetSizeInBytesHandler ()
		{
			if (cb_sizeInBytes == null)
				cb_sizeInBytes = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_SizeInBytes);
			return cb_sizeInBytes;
		}

		/// <summary>
		/// Callback from Java; it finds the managed peer and returns its SizeInBytes result
		/// unchanged.
		/// </summary>
		static int n_SizeInBytes (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<NO.Nordicsemi.Android.Dfu.Internal.HexInputStream> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.SizeInBytes ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Calls Java sizeInBytes with no arguments and returns the int it gives back.
		/// </summary>
		[global::Android.Runtime.Register ("sizeInBytes", "()I", "GetSizeInBytesHandler")]
		public virtual unsafe int SizeInBytes ()
		{
			var __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("sizeInBytes.()I", this, null);
			return __rm;
		}

		/// <summary>
		/// Cached delegate for sizeInPackets, created on first request.
		/// </summary>
		static Delegate cb_sizeInPackets_I;
#pragma warning disable 0169
		static Delegate GetSizeInPackets_IHandler ()
		{
			if (cb_sizeInPackets_I == null)
				cb_sizeInPackets_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int>) n_SizeInPackets_I);
			return cb_sizeInPackets_I;
		}

		/// <summary>
		/// Callback from Java; packetSize is passed through to the managed SizeInPackets as is.
		/// </summary>
		static int n_SizeInPackets_I (IntPtr jnienv, IntPtr native__this, int packetSize)
		{
			var __this = global::Java.Lang.Object.GetObject<NO.Nordicsemi.Android.Dfu.Internal.HexInputStream> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.SizeInPackets (packetSize);
		}
#pragma warning restore 0169

		/// <summary>
		/// Hands packetSize to Java sizeInPackets and returns the int it computes; the counting
		/// itself happens on the Java side.
		/// </summary>
		[global::Android.Runtime.Register ("sizeInPackets", "(I)I", "GetSizeInPackets_IHandler")]
		public virtual unsafe int SizeInPackets (int packetSize)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (packetSize);
			var __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("sizeInPackets.(I)I", this, __args);
			return __rm;
		}

	}
}

namespace NO.Nordicsemi.Android.Dfu.Internal.Scanner
{
	// Metadata.xml XPath class reference: path="/api/package[@name='no.nordicsemi.android.dfu.internal.scanner']/class[@name='BootloaderScannerFactory']"
	[global::Android.Runtime.Register ("no/nordicsemi/android/dfu/internal/scanner/BootloaderScannerFactory", DoNotGenerateAcw = true)]
	public class BootloaderScannerFactory : global::Java.Lang.Object
	{

		/// <summary>
		/// Returns the JNI class handle from the peer table. The new modifier hides the member of
		/// the same name on Java.Lang.Object.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Static field initializers run before any static member is used, so Scanner can rely on
		/// this table even though it is declared after the properties that read it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("no/nordicsemi/android/dfu/internal/scanner/BootloaderScannerFactory", typeof (BootloaderScannerFactory));

		/// <summary>
		/// Wraps an existing Java factory object; transfer says whether its reference is taken
		/// over.
		/// </summary>
		protected BootloaderScannerFactory (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		// Metadata.xml XPath constructor reference: path="/api/package[@name='no.nordicsemi.android.dfu.internal.scanner']/class[@name='BootloaderScannerFactory']/constructor[@name='BootloaderScannerFactory' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe BootloaderScannerFactory () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when a handle already exists, as in the other constructors.
			if (Handle != IntPtr.Zero)
				return;

			// Creates the Java factory with its no-argument constructor and adopts the local
			// reference as this handle.
			var __r = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='no.nordicsemi.android.dfu.internal.scanner']/class[@name='BootloaderScannerFactory']/method[@name='getScanner' and count(parameter)=0]"
		public static unsafe global::NO.Nordicsemi.Android.Dfu.Internal.Scanner.IBootloaderScanner Scanner {
			// Each read calls the static Java getScanner, so every access can return a new
			// wrapper.
			[global::Android.Runtime.Register ("getScanner", "()Lno/nordicsemi/android/dfu/internal/scanner/BootloaderScanner;", "")]
			get {
				// TransferLocalRef hands the returned reference to the wrapper. The interface's
				// Register attribute names IBootloaderScannerInvoker as the wrapper to use when no
				// closer managed class is bound to the object's Java class.
				return global::Java.Lang.Object.GetObject<global::NO.Nordicsemi.Android.Dfu.Internal.Scanner.IBootloaderScanner> (_members.StaticMethods.InvokeObjectMethod ("getScanner.()Lno/nordicsemi/android/dfu/internal/scanner/BootloaderScanner;", null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

	}

	/// <summary>
	/// Binds a Java scanner that acts as a Bluetooth LE scan callback and also implements the
	/// scanner interface, so one object both receives scan results and answers SearchFor.
	/// </summary>
	[global::Android.Runtime.Register ("no/nordicsemi/android/dfu/internal/scanner/BootloaderScannerJB", DoNotGenerateAcw=true)]
	public class BootloaderScannerJB : global::Java.Lang.Object, global::Android.Bluetooth.BluetoothAdapter.ILeScanCallback, global::NO.Nordicsemi.Android.Dfu.Internal.Scanner.IBootloaderScanner
	{

		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}
		protected override IntPtr ThresholdClass {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		protected override global::System.Type ThresholdType {
			get {
				return _members.ManagedPeerType;
			}
		}

		protected BootloaderScannerJB (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		/// <summary>
		/// Peer table for this Java class; all calls below look up methods through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("no/nordicsemi/android/dfu/internal/scanner/BootloaderScannerJB", typeof (BootloaderScannerJB));

		/// <summary>
		/// Mirrors the two constants of the scanner interface with the same values, so they can be
		/// reached through this class.
		/// </summary>
		public static class InterfaceConsts {
			// javac field ADDRESS_DIFF
			[global::Android.Runtime.Register ("ADDRESS_DIFF")]
			public const int AddressDiff = (int) 1;

			// javac field TIMEOUT
			[global::Android.Runtime.Register ("TIMEOUT")]
			public const long Timeout = (long) 5000;		
		}
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe BootloaderScannerJB () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creating a Java object when the handle is already set.
			if (Handle != IntPtr.Zero)
				return;
			var __r = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		/// <summary>
		/// Cached delegate for the onLeScan callback, built once.
		/// </summary>
		static Delegate cb_onLeScan_Landroid_bluetooth_BluetoothDevice_IarrayB;
#pragma warning disable 0169
		static Delegate GetOnLeScan_Landroid_bluetooth_BluetoothDevice_IarrayBHandler ()
		{
			if (cb_onLeScan_Landroid_bluetooth_BluetoothDevice_IarrayB == null)
				cb_onLeScan_Landroid_bluetooth_BluetoothDevice_IarrayB = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int, IntPtr>) n_OnLeScan_Landroid_bluetooth_BluetoothDevice_IarrayB);
			return cb_onLeScan_Landroid_bluetooth_BluetoothDevice_IarrayB;
		}

		/// <summary>
		/// Java calls this for each scan result. It wraps the device without taking its reference
		/// and copies the scan record into a managed array. It then runs OnLeScan and writes the
		/// array back so managed edits are seen in Java.
		/// </summary>
		static void n_OnLeScan_Landroid_bluetooth_BluetoothDevice_IarrayB (IntPtr jnienv, IntPtr native__this, IntPtr native_device, int rssi, IntPtr native_scanRecord)
		{
			var __this = global::Java.Lang.Object.GetObject<NO.Nordicsemi.Android.Dfu.Internal.Scanner.BootloaderScannerJB> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var device = global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothDevice> (native_device, JniHandleOwnership.DoNotTransfer);
			byte[] scanRecord = (byte[]) JNIEnv.GetArray (native_scanRecord, JniHandleOwnership.DoNotTransfer, typeof (byte));
			__this.OnLeScan (device, rssi, scanRecord);
			if (scanRecord != null)
				JNIEnv.CopyArray (scanRecord, native_scanRecord);
		}
#pragma warning restore 0169

		/// <summary>
		/// Passes a scan result into the Java onLeScan; the copy-back in finally returns any change
		/// Java made to the scan record.
		/// </summary>
		[global::Android.Runtime.Register ("onLeScan", "(Landroid/bluetooth/BluetoothDevice;I[B)V", "GetOnLeScan_Landroid_bluetooth_BluetoothDevice_IarrayBHandler")]
		public virtual unsafe void OnLeScan (global::Android.Bluetooth.BluetoothDevice device, int rssi, byte[] scanRecord)
		{
			IntPtr native_scanRecord = JNIEnv.NewArray (scanRecord);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				// A null device is sent as a zero handle.
				__args [0] = new JniArgumentValue ((device == null) ? IntPtr.Zero : ((global::Java.Lang.Object) device).Handle);
				__args [1] = new JniArgumentValue (rssi);
				__args [2] = new JniArgumentValue (native_scanRecord);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onLeScan.(Landroid/bluetooth/BluetoothDevice;I[B)V", this, __args);
			} finally {
				if (scanRecord != null) {
					JNIEnv.CopyArray (native_scanRecord, scanRecord);
					JNIEnv.DeleteLocalRef (native_scanRecord);
				}
				// Keeps the device wrapper alive so its handle stays valid for the whole native
				// call.
				GC.KeepAlive (device);
				GC.KeepAlive (scanRecord);
			}
		}

		/// <summary>
		/// Cached delegate for the searchFor callback.
		/// </summary>
		static Delegate cb_searchFor_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSearchFor_Ljava_lang_String_Handler ()
		{
			if (cb_searchFor_Ljava_lang_String_ == null)
				cb_searchFor_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SearchFor_Ljava_lang_String_);
			return cb_searchFor_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts the Java address to a managed string, runs SearchFor, and returns its result as
		/// a new Java string.
		/// </summary>
		static IntPtr n_SearchFor_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_deviceAddress)
		{
			var __this = global::Java.Lang.Object.GetObject<NO.Nordicsemi.Android.Dfu.Internal.Scanner.BootloaderScannerJB> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var deviceAddress = JNIEnv.GetString (native_deviceAddress, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.NewString (__this.SearchFor (deviceAddress));
			return __ret;
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("searchFor", "(Ljava/lang/String;)Ljava/lang/String;", "GetSearchFor_Ljava_lang_String_Handler")]
		public virtual unsafe string SearchFor (string deviceAddress)
		{
			// The address becomes a Java string local reference, which is freed in finally whether
			// or not the call succeeds.
			IntPtr native_deviceAddress = JNIEnv.NewString (deviceAddress);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_deviceAddress);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("searchFor.(Ljava/lang/String;)Ljava/lang/String;", this, __args);
				// TransferLocalRef lets GetString release the returned Java string once it has
				// been turned into a managed string.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_deviceAddress);
			}
		}

	}

	/// <summary>
	/// Binds a Java scanner built on LE ScanCallback that also implements the scanner interface.
	/// Its wiring of SearchFor matches BootloaderScannerJB.
	/// </summary>
	[global::Android.Runtime.Register ("no/nordicsemi/android/dfu/internal/scanner/BootloaderScannerLollipop", DoNotGenerateAcw=true)]
	public class BootloaderScannerLollipop : global::Android.Bluetooth.LE.ScanCallback, global::NO.Nordicsemi.Android.Dfu.Internal.Scanner.IBootloaderScanner
	{

		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}
		protected override IntPtr ThresholdClass {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		protected override global::System.Type ThresholdType {
			get {
				return _members.ManagedPeerType;
			}
		}


		protected BootloaderScannerLollipop (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		/// <summary>
		/// Peer table for this Java class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("no/nordicsemi/android/dfu/internal/scanner/BootloaderScannerLollipop", typeof (BootloaderScannerLollipop));

		/// <summary>
		/// Same constants and values as the scanner interface, repeated here for access through
		/// this class.
		/// </summary>
		public static class InterfaceConsts {
			// javac field ADDRESS_DIFF
			[global::Android.Runtime.Register ("ADDRESS_DIFF")]
			public const int AddressDiff = (int) 1;

			// javac field TIMEOUT
			[global::Android.Runtime.Register ("TIMEOUT")]
			public const long Timeout = (long) 5000;		
		}
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe BootloaderScannerLollipop () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when the handle is already set.
			if (Handle != IntPtr.Zero)
				return;
			var __r = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		/// <summary>
		/// Cached delegate for the searchFor callback, built once.
		/// </summary>
		static Delegate cb_searchFor_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSearchFor_Ljava_lang_String_Handler ()
		{
			if (cb_searchFor_Ljava_lang_String_ == null)
				cb_searchFor_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SearchFor_Ljava_lang_String_);
			return cb_searchFor_Ljava_lang_String_;
		}

		/// <summary>
		/// Turns the Java address into a managed string, calls SearchFor on the peer, and returns
		/// the result as a new Java string.
		/// </summary>
		static IntPtr n_SearchFor_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_deviceAddress)
		{
			var __this = global::Java.Lang.Object.GetObject<NO.Nordicsemi.Android.Dfu.Internal.Scanner.BootloaderScannerLollipop> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var deviceAddress = JNIEnv.GetString (native_deviceAddress, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.NewString (__this.SearchFor (deviceAddress));
			return __ret;
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("searchFor", "(Ljava/lang/String;)Ljava/lang/String;", "GetSearchFor_Ljava_lang_String_Handler")]
		public virtual unsafe string SearchFor (string deviceAddress)
		{
			// The argument's local reference is freed in finally, and the result's local reference
			// is released when it is converted.
			IntPtr native_deviceAddress = JNIEnv.NewString (deviceAddress);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_deviceAddress);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("searchFor.(Ljava/lang/String;)Ljava/lang/String;", this, __args);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_deviceAddress);
			}
		}

	}

	// Metadata.xml XPath class reference: path="/api/package[@name='no.nordicsemi.android.dfu.internal.scanner']/class[@name='BootloaderScanner']"
	[global::Android.Runtime.Register ("no/nordicsemi/android/dfu/internal/scanner/BootloaderScanner", DoNotGenerateAcw = true)]
	public abstract class BootloaderScanner : global::Java.Lang.Object
	{
		/// <summary>
		/// The internal constructor stops code outside this assembly from subclassing; the class
		/// only carries the interface constants.
		/// </summary>
		internal BootloaderScanner ()
		{ }

		// Metadata.xml XPath field reference: path="/api/package[@name='no.nordicsemi.android.dfu.internal.scanner']/class[@name='BootloaderScanner']/field[@name='ADDRESS_DIFF']"
		[Register ("ADDRESS_DIFF")]
		public const int AddressDiff = (int) 1;

		// Metadata.xml XPath field reference: path="/api/package[@name='no.nordicsemi.android.dfu.internal.scanner']/class[@name='BootloaderScanner']/field[@name='TIMEOUT']"
		[Register ("TIMEOUT")]
		public const long Timeout = (long) 5000;
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='no.nordicsemi.android.dfu.internal.scanner']/class[@name='BootloaderScanner']"
	[global::Android.Runtime.Register ("no/nordicsemi/android/dfu/internal/scanner/BootloaderScanner", DoNotGenerateAcw = true)]
	public abstract class BootloaderScannerConsts : global::NO.Nordicsemi.Android.Dfu.Internal.Scanner.BootloaderScanner
	{
		/// <summary>
		/// The private constructor means this type can be neither created nor subclassed; it offers
		/// the same constants under a second name.
		/// </summary>
		private BootloaderScannerConsts () : base ()
		{ }
	}

	// Metadata.xml XPath interface reference: path="/api/package[@name='no.nordicsemi.android.dfu.internal.scanner']/interface[@name='BootloaderScanner']"
	[Register ("no/nordicsemi/android/dfu/internal/scanner/BootloaderScanner", "", "NO.Nordicsemi.Android.Dfu.Internal.Scanner.IBootloaderScannerInvoker")]
	public partial interface IBootloaderScanner : IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='no.nordicsemi.android.dfu.internal.scanner']/interface[@name='BootloaderScanner']/method[@name='searchFor' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("searchFor", "(Ljava/lang/String;)Ljava/lang/String;", "GetSearchFor_Ljava_lang_String_Handler:NO.Nordicsemi.Android.Dfu.Internal.Scanner.IBootloaderScannerInvoker, NO.Nordicsemi.Android.Dfu.Internal")]
		string SearchFor (string p0);

	}

	// Metadata.xml XPath interface reference: path="/api/package[@name='no.nordicsemi.android.dfu.internal.scanner']/interface[@name='BootloaderScanner']"
	[Register ("no/nordicsemi/android/dfu/internal/scanner/BootloaderScanner", DoNotGenerateAcw = true)]
	internal class IBootloaderScannerInvoker : global::Java.Lang.Object, IBootloaderScanner {

		/// <summary>
		/// Global reference to the actual Java class of the wrapped object. It is used for method
		/// ID lookups and as ThresholdClass, and it must be freed in Dispose.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns a wrapper for the handle, typed as the interface.
		/// </summary>
		public static new IBootloaderScanner GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IBootloaderScanner> (handle, transfer);
		}

		/// <summary>
		/// Runs before the base constructor adopts the handle, so an object that is not a Java
		/// BootloaderScanner throws InvalidCastException instead of being wrapped.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "no.nordicsemi.android.dfu.internal.scanner.BootloaderScanner"));
			return handle;
		}

		/// <summary>
		/// Frees the class reference and zeroes it, so a second Dispose does not delete it twice.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// The object's class comes back as a local reference, which is promoted to a global one
		/// because local references expire when the current JNI frame returns.
		/// </summary>
		public IBootloaderScannerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// The interface's own class, used only by Validate; this differs from class_ref, which is
		/// the runtime class of each object.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Returns the wrapped object's runtime class instead of the interface class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Peer table for the Java interface, with this invoker as its managed type.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("no/nordicsemi/android/dfu/internal/scanner/BootloaderScanner", typeof (IBootloaderScannerInvoker));

		/// <summary>
		/// Cached delegate for the searchFor callback on the interface.
		/// </summary>
		static Delegate cb_searchFor_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSearchFor_Ljava_lang_String_Handler ()
		{
			if (cb_searchFor_Ljava_lang_String_ == null)
				cb_searchFor_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SearchFor_Ljava_lang_String_);
			return cb_searchFor_Ljava_lang_String_;
		}

		/// <summary>
		/// Callback from Java; it converts the argument, runs SearchFor on the managed
		/// implementation, and returns a new Java string.
		/// </summary>
		static IntPtr n_SearchFor_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<NO.Nordicsemi.Android.Dfu.Internal.Scanner.IBootloaderScanner> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.NewString (__this.SearchFor (p0));
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID cached per instance after the first call; it comes from class_ref, so it
		/// resolves against the object's own class.
		/// </summary>
		IntPtr id_searchFor_Ljava_lang_String_;
		/// <summary>
		/// Calls the Java searchFor directly through the cached method ID. The returned string's
		/// local reference is released during conversion, and the argument's reference is deleted
		/// after the call.
		/// </summary>
		public unsafe string SearchFor (string p0)
		{
			if (id_searchFor_Ljava_lang_String_ == IntPtr.Zero)
				id_searchFor_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "searchFor", "(Ljava/lang/String;)Ljava/lang/String;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			var __ret = JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_searchFor_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

	}
}
