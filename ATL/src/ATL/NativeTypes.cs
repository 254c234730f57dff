/*
 * Declares managed mirrors of native C++ types, so that managed code can hold and pass pointers to
 * them. It also declares two serializable exception types that carry a primary and a nested
 * exception, and a shutdown handler registry. Each NativeCppClass struct is an opaque block. Its
 * total size comes from StructLayout Size, and its one private field sets its alignment. Nothing
 * here reads those fields, so the structs are used behind pointers, as swCPropsInterface does with
 * wfxCPropsInterface and HWND__. ModuleUninitializer is a single shared stack of handlers that
 * run, newest first, when the application domain unloads or the process exits.
 */
namespace ATL
{
    /// <summary>
    /// An opaque 8-byte value. ReleaseBuffer takes a pointer to it, and swCPropsInterface reads
    /// text from such pointers by casting them to NativeStringRef*, which has the same size.
    /// </summary>
    [System.Runtime.CompilerServices.NativeCppClass]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    public unsafe struct NativeString
    {
        /// <summary>
        /// Static and taking the struct by pointer, so the native object stays where it is; the
        /// call only forwards that pointer to Module1.ReleaseBuffer.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static void ReleaseBuffer(NativeString* value)
        {
            Module1.ReleaseBuffer(value);
        }

        /// <summary>
        /// The only field gives the struct 8-byte alignment; no managed code here reads it.
        /// </summary>
        private long data;
    }
}

namespace CrtImplementationDetails
{
    /// <summary>
    /// An opaque 8-byte block; being internal, only this assembly can name it.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    [System.Runtime.CompilerServices.NativeCppClass]
    internal struct LanguageSupport
    {
        private long data;
    }
}

namespace ATL
{
    /// <summary>
    /// CAtlBaseModule spans 96 bytes and CAtlComModule below spans 72, though each declares a
    /// single long. StructLayout Size pads the rest, so sizeof and pointer arithmetic over these
    /// types use the declared sizes rather than the field's 8 bytes.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 96)]
    [System.Runtime.CompilerServices.NativeCppClass]
    internal struct CAtlBaseModule
    {
        private long data;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 72)]
    [System.Runtime.CompilerServices.NativeCppClass]
    internal struct CAtlComModule
    {
        private long data;
    }

    /// <summary>
    /// Same 8-byte size as NativeString, which lets swCPropsInterface reinterpret a NativeString*
    /// as a NativeStringRef* before passing it to Module1.GetString.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    [System.Runtime.CompilerServices.NativeCppClass]
    internal struct NativeStringRef
    {
        private long data;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    [System.Runtime.CompilerServices.NativeCppClass]
    internal struct IAtlStringMgr
    {
        private long data;
    }

    /// <summary>
    /// Takes 64 bytes, as declared; as with every block here, managed code knows only its size and
    /// alignment.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 64)]
    [System.Runtime.CompilerServices.NativeCppClass]
    internal struct _ATL_OBJMAP_ENTRY110
    {
        private long data;
    }
}

namespace CrtImplementationDetails
{
    /// <summary>
    /// A serializable exception with three constructors. The protected one rebuilds an instance
    /// from SerializationInfo when a serialized exception is read back, so it must stay for
    /// serialization round trips.
    /// </summary>
    [System.Serializable]
    internal class ModuleLoadException : System.Exception
    {
        /// <summary>
        /// Public message text for a second failure that happens after the primary one; nothing in
        /// this class reads it.
        /// </summary>
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module" +
            " to fail to load.\n";

        protected ModuleLoadException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public ModuleLoadException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        public ModuleLoadException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Adds NestedException beside InnerException, so one exception can carry both the primary
    /// failure and one that followed it. The extra value is written and read under the same
    /// serialization key.
    /// </summary>
    [System.Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// Format slots: {0} runtime type, {1} message, {2} primary (inner) exception text, {3}
        /// nested exception text; ToString fills all four.
        /// </summary>
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested " +
            "exception ---\n{3}\n--- End of nested exception ---\n";

        private System.Exception nestedException;

        /// <summary>
        /// Reads the nested exception back under the key "NestedException", the same key
        /// GetObjectData writes; if the two keys differed, GetValue would throw on deserialization.
        /// </summary>
        protected ModuleLoadExceptionHandlerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            this.NestedException = (System.Exception)info.GetValue("NestedException", typeof(System.Exception));
        }

        public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException) : base(message, innerException)
        {
            this.NestedException = nestedException;
        }

        public System.Exception NestedException
        {
            get
            {
                return this.nestedException;
            }

            set
            {
                this.nestedException = value;
            }
        }

        /// <summary>
        /// Turns a null inner exception, nested exception or message into an empty string, so
        /// Format never receives null. For example, with message "load failed", no inner exception
        /// and a nested exception E, the primary block comes out empty and the nested block holds
        /// E.ToString().
        /// </summary>
        public override string ToString()
        {
            string innerText;
            if (this.InnerException != null)
            {
                innerText = this.InnerException.ToString();
            }
            else
            {
                innerText = string.Empty;
            }
            string nestedText;
            if (this.NestedException != null)
            {
                nestedText = this.NestedException.ToString();
            }
            else
            {
                nestedText = string.Empty;
            }
            // GetType returns the runtime type, so a subclass reports its own type name in slot
            // {0}.
            return string.Format(ModuleLoadExceptionHandlerException.formatString, new object[]
            {
                base.GetType(),
                (this.Message != null) ? this.Message : string.Empty,
                innerText,
                nestedText
            });
        }

        /// <summary>
        /// Calls the base first so the standard exception fields are stored, then adds the nested
        /// exception typed as System.Exception under the key the serialization constructor reads.
        /// </summary>
        [System.Security.SecurityCritical]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("NestedException", this.NestedException, typeof(System.Exception));
        }
    }

    /// <summary>
    /// Inherits the non-generic Stack to hold EventHandler callbacks; both methods here that touch
    /// the stack take the shared static lock first.
    /// </summary>
    internal class ModuleUninitializer : System.Collections.Stack
    {
        /// <summary>
        /// One lock for the type, created in the static constructor before the single instance.
        /// </summary>
        private static object s_lock;

        [System.Security.SecuritySafeCritical]
        internal void AddHandler(System.EventHandler handler)
        {
            // lockTaken tells the finally block whether Monitor.Enter actually acquired the lock,
            // so Exit is called only when it did.
            bool lockTaken = false;
            // Marks the following try as a constrained execution region, so the runtime prepares
            // the finally block ahead of time and the lock release can still run.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                System.Threading.Monitor.Enter(ModuleUninitializer.s_lock, ref lockTaken);
                // Prepares the handler ahead of time, so calling it later during shutdown does not
                // require preparing it then.
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);
                // Push puts the newest handler on top; the unload callback enumerates from the
                // top, so handlers run in reverse order of registration.
                base.Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(ModuleUninitializer.s_lock);
                }
            }
        }

        /// <summary>
        /// Runs once before the type is first used: the lock is created first, then the single
        /// instance, whose constructor subscribes to the shutdown events.
        /// </summary>
        [System.Security.SecurityCritical]
        static ModuleUninitializer()
        {
            ModuleUninitializer.s_lock = new object();
            ModuleUninitializer._ModuleUninitializer = new ModuleUninitializer();
        }

        [System.Security.SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // One delegate serves both events, so SingletonDomainUnload runs whether the domain
            // unloads or the process exits.
            System.EventHandler d = new System.EventHandler(this.SingletonDomainUnload);
            System.AppDomain.CurrentDomain.DomainUnload += d;
            System.AppDomain.CurrentDomain.ProcessExit += d;
        }

        /// <summary>
        /// PrePrepareMethod asks for this method to be prepared ahead of time, as it is reached
        /// from the shutdown events.
        /// </summary>
        [System.Security.SecurityCritical]
        [System.Runtime.ConstrainedExecution.PrePrepareMethod]
        private void SingletonDomainUnload(object source, System.EventArgs arguments)
        {
            bool lockTaken = false;
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                System.Threading.Monitor.Enter(ModuleUninitializer.s_lock, ref lockTaken);
                // Stack enumerates from top to bottom: if handlers A then B were added, B is
                // called first, then A, each with the event's source and arguments. If a handler
                // throws, the later ones are skipped, and the finally blocks still dispose the
                // enumerator and release the lock. A handler must not call AddHandler, because the
                // lock is re-entrant on the same thread: the push would succeed, and the next
                // MoveNext would throw because the stack changed.
                System.Collections.IEnumerator enumerator = base.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ((System.EventHandler)enumerator.Current)(source, arguments);
                    }
                }
                finally
                {
                    // The non-generic enumerator is disposed only if it implements IDisposable.
                    System.IDisposable disposable = enumerator as System.IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(ModuleUninitializer.s_lock);
                }
            }
        }

        /// <summary>
        /// The single instance, set once by the static constructor; AddHandler is reached through
        /// it.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer;
    }
}

/// <summary>
/// Declared as 30 bytes with an 8-byte first field. UnsafeValueType flags the type as holding a
/// buffer that could be overrun, which makes the runtime add extra stack checks where it is used.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 30)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeRecord30
{
    private long data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 104)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeRecord104
{
    private long data;
}

/// <summary>
/// Blocks with an int field, like this 20-byte one, take 4-byte alignment instead of the 8 of those
/// with a long.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 20)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeRecord20
{
    private int data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 12)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeRecord12
{
    private int data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 112)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct CArchive
{
    private long data;
}

/// <summary>
/// A public 56-byte block with a nested 24-byte CNode. The nesting only scopes the name, so
/// NativeContainer's size does not include CNode.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 56)]
[System.Runtime.CompilerServices.NativeCppClass]
public struct NativeContainer
{
    private long data;

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
    [System.Runtime.CompilerServices.NativeCppClass]
    internal struct CNode
    {
        private long data;
    }
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct CObject
{
    private long data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct CPlex
{
    private long data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[System.Runtime.CompilerServices.NativeCppClass]
[System.Runtime.CompilerServices.UnsafeValueType]
internal struct CRect
{
    private int data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 40)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct CStringArray
{
    private long data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 40)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct CUIntArray
{
    private long data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 64)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct EHExceptionRecord
{
    private long data;
}

/// <summary>
/// A 4-byte block used only behind pointers. swCPropsInterface stores an HWND__* cast from the
/// hosted window handle and never reads the struct itself.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 4)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct HWND__
{
    private int data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct ICLRRuntimeHost
{
    private long data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct ICorRuntimeHost
{
    private long data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct IUnknown
{
    private long data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 216)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct SWCustomPropMgrInternal
{
    private long data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct _EXCEPTION_POINTERS
{
    private long data;
}

/// <summary>
/// Takes 16 bytes. __s_GUID below has the same size but is a distinct type, so a pointer to one
/// needs a cast to be passed as the other.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[System.Runtime.CompilerServices.NativeCppClass]
[System.Runtime.CompilerServices.UnsafeValueType]
internal struct _GUID
{
    private int data;
}

/// <summary>
/// Takes 64 bytes; its first field is a short, so it has 2-byte alignment.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 64)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct _IMAGE_DOS_HEADER
{
    private short data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 40)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct _RTL_CRITICAL_SECTION
{
    private long data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[System.Runtime.CompilerServices.NativeCppClass]
[System.Runtime.CompilerServices.UnsafeValueType]
internal struct __s_GUID
{
    private int data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 36)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct _s__RTTIBaseClassDescriptor
{
    private int data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 20)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct _s__RTTIClassHierarchyDescriptor
{
    private int data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 36)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct _s__RTTICompleteObjectLocator2
{
    private int data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeHandle8
{
    private long data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeToken8
{
    private long data;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[System.Runtime.CompilerServices.UnsafeValueType]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct tagRECT
{
    private int data;
}

/// <summary>
/// Public because it appears in swCPropsInterface's public constructor. That class holds a pointer
/// to it and passes it to Module1 calls without reading it.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
[System.Runtime.CompilerServices.NativeCppClass]
public struct wfxCPropsInterface
{
    private long data;
}
