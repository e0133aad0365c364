// Stand-in for Android.Security (KeyPairGeneratorSpec, naming the key store alias a new key pair goes to).
using Android.Content;

namespace Android.Security
{
	public sealed partial class KeyPairGeneratorSpec : Java.Lang.Object, Java.Security.Spec.IAlgorithmParameterSpec
	{
		internal string Alias;

		public sealed partial class Builder : Java.Lang.Object
		{
			private readonly KeyPairGeneratorSpec spec = new KeyPairGeneratorSpec();

			public Builder(Context context) { }

			public Builder SetAlias(string alias) { spec.Alias = alias; return this; }
			public Builder SetSubject(Javax.Security.Auth.X500.X500Principal subject) { return this; }
			public Builder SetSerialNumber(Java.Math.BigInteger serialNumber) { return this; }
			public Builder SetStartDate(Java.Util.Date startDate) { return this; }
			public Builder SetEndDate(Java.Util.Date endDate) { return this; }
			/// <summary>
			/// Keeps only the alias and checks nothing; Android's spec also keeps and requires
			/// subject, serial number and dates.
			/// </summary>
			public KeyPairGeneratorSpec Build() { return spec; }
		}
	}
}
