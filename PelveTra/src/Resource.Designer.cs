namespace PelveTra
{
	public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant
	{
		public Resource() : base()
		{
		}
	}
}
