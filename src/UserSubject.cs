/*
 * Pairs a subject with a product. Both are set by the constructor and stay writable afterwards.
 */
using Dalvinia.Data;

namespace Dalvinia
{
	public class UserSubject
	{
		public UserSubject(Subject subject, Product product)
		{
			this.Subject = subject;
			this.Product = product;
		}

		public Subject Subject { get; set; }
		public Product Product { get; set; }
	}
}
