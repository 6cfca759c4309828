/*
 * Has the Android runtime update the resource ID values that the partial Resource class holds.
 */
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace PeldeLio
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.1.99.45")]
	public partial class Resource
	{
		/// <summary>
		/// As a static constructor, this runs once, before Resource is first used.
		/// </summary>
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
