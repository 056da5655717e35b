// Stand-in for Mono.Android's Java bridge (Java.Lang, Java.IO, Java.Interop, Android.Runtime,
// Android.Bluetooth): the managed side of Java objects. There is no Java VM here, so every call that
// would cross into Java throws NotSupportedException; only plain managed objects (Java.Lang.Object
// made from managed code, Java.Lang.Class of a managed type) work.
using System;
using System.IO;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef, TransferGlobalRef }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) => Name = name;
        public RegisterAttribute(string name, string signature, string connector) => (Name, Signature, Connector) = (name, signature, connector);
        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    public class XAPeerMembers : Java.Interop.JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType) { }
    }

    public struct JValue
    {
        private readonly IntPtr _value;
        public JValue(IntPtr value) => _value = value;
    }

    public static class JNIEnv
    {
        internal static NotSupportedException NoJavaVm => new NotSupportedException("No Java VM here: the Android binding runs only on Android");

        public static IntPtr NewArray(byte[] array) => throw NoJavaVm;
        public static void CopyArray(IntPtr source, byte[] destination) => throw NoJavaVm;
        public static void CopyArray(byte[] source, IntPtr destination) => throw NoJavaVm;
        public static Array GetArray(IntPtr array, JniHandleOwnership transfer, Type elementType) => throw NoJavaVm;
        public static IntPtr NewString(string text) => throw NoJavaVm;
        public static string GetString(IntPtr value, JniHandleOwnership transfer) => throw NoJavaVm;
        public static void DeleteLocalRef(IntPtr handle) => throw NoJavaVm;
        public static void DeleteGlobalRef(IntPtr handle) => throw NoJavaVm;
        public static IntPtr NewGlobalRef(IntPtr handle) => throw NoJavaVm;
        public static IntPtr GetObjectClass(IntPtr handle) => throw NoJavaVm;
        public static bool IsInstanceOf(IntPtr handle, IntPtr classRef) => throw NoJavaVm;
        public static string GetClassNameFromInstance(IntPtr handle) => throw NoJavaVm;
        public static IntPtr GetMethodID(IntPtr classRef, string name, string signature) => throw NoJavaVm;
        public static unsafe IntPtr CallObjectMethod(IntPtr handle, IntPtr methodId, JValue* args) => throw NoJavaVm;
    }

    public static class JNINativeWrapper
    {
        public static Delegate CreateDelegate(Delegate handler) => throw JNIEnv.NoJavaVm;
    }

    public static class InputStreamAdapter
    {
        public static IntPtr ToLocalJniHandle(Stream stream) => throw JNIEnv.NoJavaVm;
    }
}

namespace Java.Interop
{
    using Android.Runtime;

    public struct JniObjectReference
    {
        public IntPtr Handle { get; }
    }

    public struct JniArgumentValue
    {
        private readonly long _value;
        public JniArgumentValue(IntPtr value) => _value = (long)value;
        public JniArgumentValue(int value) => _value = value;
    }

    public class JniType
    {
        public JniObjectReference PeerReference => throw JNIEnv.NoJavaVm;
    }

    public class JniPeerMembers
    {
        /// <summary>
        /// The JNI type name is dropped here and only the managed type is kept, whereas the real
        /// class keeps the name as JniPeerTypeName.
        /// </summary>
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType) => ManagedPeerType = managedPeerType;

        public Type ManagedPeerType { get; }
        public JniType JniPeerType => throw JNIEnv.NoJavaVm;
        public JniInstanceMethods InstanceMethods => throw JNIEnv.NoJavaVm;
        public JniStaticMethods StaticMethods => throw JNIEnv.NoJavaVm;
    }

    public abstract unsafe class JniInstanceMethods
    {
        public abstract JniObjectReference StartCreateInstance(string signature, Type declaringType, JniArgumentValue* args);
        public abstract void FinishCreateInstance(string signature, IJavaObject self, JniArgumentValue* args);
        public abstract int InvokeVirtualInt32Method(string encodedMember, IJavaObject self, JniArgumentValue* args);
        public abstract void InvokeVirtualVoidMethod(string encodedMember, IJavaObject self, JniArgumentValue* args);
        public abstract JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaObject self, JniArgumentValue* args);
    }

    public abstract unsafe class JniStaticMethods
    {
        public abstract JniObjectReference InvokeObjectMethod(string encodedMember, JniArgumentValue* args);
    }
}

namespace Java.Lang
{
    using Android.Runtime;

    public class Object : IJavaObject
    {
        /// <summary>
        /// No Java peer is made, so Handle stays zero; in Xamarin.Android this constructor creates
        /// the Java instance behind the object.
        /// </summary>
        public Object() { }
        /// <summary>
        /// The transfer argument is ignored and the reference is only stored, while Xamarin.Android
        /// uses it to decide whether to take ownership of the reference.
        /// </summary>
        protected Object(IntPtr javaReference, JniHandleOwnership transfer) => Handle = javaReference;

        public IntPtr Handle { get; private set; }
        public virtual Java.Interop.JniPeerMembers JniPeerMembers => throw JNIEnv.NoJavaVm;
        protected virtual IntPtr ThresholdClass => throw JNIEnv.NoJavaVm;
        protected virtual Type ThresholdType => throw JNIEnv.NoJavaVm;

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer) => Handle = value;

        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject => throw JNIEnv.NoJavaVm;
        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject => throw JNIEnv.NoJavaVm;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases nothing, while in Xamarin.Android disposing drops the object's Java reference.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>A Java class; here it names the managed type it was made from.</summary>
    public sealed class Class : Object
    {
        private Class(Type type) => Type = type;
        public Type Type { get; }
        /// <summary>
        /// Wraps the managed type with a zero Handle, whereas Xamarin.Android returns the Java
        /// class registered for that type.
        /// </summary>
        public static Class FromType(Type type) => new Class(type);
    }
}

namespace Java.IO
{
    public class FilterInputStream : Java.Lang.Object
    {
        protected FilterInputStream(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Android.Bluetooth
{
    public class BluetoothDevice : Java.Lang.Object { }

    public class BluetoothAdapter : Java.Lang.Object
    {
        public interface ILeScanCallback : Android.Runtime.IJavaObject
        {
            void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord);
        }
    }
}

namespace Android.Bluetooth.LE
{
    public abstract class ScanCallback : Java.Lang.Object
    {
        protected ScanCallback(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
