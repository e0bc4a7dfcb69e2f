/*
 * Binds a Java logging interface to C#, so managed code can call or implement its five methods,
 * each taking two strings and returning nothing; the Register attributes map each method to its
 * Java name and JNI signature.
 */
using System;

namespace Com.Tencent.MM.Opensdk.Utils
{
	/// <summary>
	/// The third argument names the invoker type used to wrap a Java object that implements this
	/// interface.
	/// </summary>
	[Android.Runtime.Register ("com/tencent/mm/opensdk/utils/ILog", "", "Com.Tencent.MM.Opensdk.Utils.ILogInvoker")]
	public interface ILog : Android.Runtime.IJavaObject, IDisposable, Java.Interop.IJavaPeerable
	{
		/// <summary>
		/// Signature (String,String)V means two Java strings in and void back; the handler string
		/// pairs a getter name with the invoker type and assembly.
		/// </summary>
		[Android.Runtime.Register ("d", "(Ljava/lang/String;Ljava/lang/String;)V", "GetD_Ljava_lang_String_Ljava_lang_String_Handler:Com.Tencent.MM.Opensdk.Utils.ILogInvoker, LibWeChat")]
		void D (string p0, string p1);

		[Android.Runtime.Register ("e", "(Ljava/lang/String;Ljava/lang/String;)V", "GetE_Ljava_lang_String_Ljava_lang_String_Handler:Com.Tencent.MM.Opensdk.Utils.ILogInvoker, LibWeChat")]
		void E (string p0, string p1);

		[Android.Runtime.Register ("i", "(Ljava/lang/String;Ljava/lang/String;)V", "GetI_Ljava_lang_String_Ljava_lang_String_Handler:Com.Tencent.MM.Opensdk.Utils.ILogInvoker, LibWeChat")]
		void I (string p0, string p1);

		[Android.Runtime.Register ("v", "(Ljava/lang/String;Ljava/lang/String;)V", "GetV_Ljava_lang_String_Ljava_lang_String_Handler:Com.Tencent.MM.Opensdk.Utils.ILogInvoker, LibWeChat")]
		void V (string p0, string p1);

		[Android.Runtime.Register ("w", "(Ljava/lang/String;Ljava/lang/String;)V", "GetW_Ljava_lang_String_Ljava_lang_String_Handler:Com.Tencent.MM.Opensdk.Utils.ILogInvoker, LibWeChat")]
		void W (string p0, string p1);
	}
}
