/*
 * Decides the next screen after a selection and announces it through Event, without showing
 * anything itself. Next routes on the current screen to a handler. That handler reads the
 * NavigationData, may fill in Examiner, Product or ProductList, and passes the same object on with
 * the event. ToProductListScreen is the shared end point. It emits nothing for an empty list, the
 * product screen for one product and the product list screen for more, so a selection can skip
 * intermediate screens.
 */
using Dalvinia.Data;
using Dalvinia.Data.Access;
using System.Collections.Generic;
using System.Linq;

namespace Dalvinia.Droid
{
    /// <summary>
    /// Helper class for the app's normal navigation. 
    /// </summary>
    public class Navigator : INavigator
    {
        public event OnNavigationEvent Event;

        public Navigator() { }

        public void Back()
        {
            // Back carries no data, so handlers receive null.
            EmitEvent(NavigationEvent.BACK, null);
        }

        public void Next(NavigationScreen currentScreen, NavigationAction action, NavigationData data)
        {
            // A null data object drops the request, and screens not listed in the switch also
            // produce no event.
            if (data == null) return;

            switch (currentScreen)
            {
                case NavigationScreen.QUALIFICATION_LIST:
                    OnQualificationSelected(data);
                    break;

                case NavigationScreen.QUALIFICATION:
                    OnSubjectSelected(data);
                    break;

                case NavigationScreen.EXAMINER_LIST:
                    OnExaminerSelected(data);
                    break;

                case NavigationScreen.PRODUCT_LIST:
                case NavigationScreen.MORE_PRODUCT_LIST:
                    OnProductSelected(data);
                    break;
            }
        }

        /// <summary>
        /// Tenet: 
        /// A qualification MUST have either Subject or Product.
        /// </summary>
        /// <param name="data">Data.</param>
        private void OnQualificationSelected(NavigationData data)
        {
            // Subject takes precedence
            if (data.Qualification.HasSubject())
            {
                EmitEvent(NavigationEvent.PRESENT_QUALIFICATION, data);
            }
            else
            {
                // Assumes Qualification is set. A qualification without subjects sends its own
                // products straight to the product screen or product list.
                ToProductListScreen(data.Qualification.Products, data);
            }
        }

        /// <summary>
        /// Tenet: 
        /// A subject MUST have several status:
        /// 1. Products
        /// 2. No products but has Examiners (at least 1)
        /// </summary>
        /// <param name="data">Data.</param>
        private void OnSubjectSelected(NavigationData data)
        {
            // Checks in this order: selected products, then examiners that have products, then the
            // subject's full product list.
            if (data.Subject == null) return;

            var products = data.Subject.SelectedProducts;
            if (products != null && products.Count > 0)
            {
                ToProductListScreen(products, data);
                return;
            }

            if (data.Subject.ExaminersWithProducts.Count > 0)
            {
                // A single examiner is picked automatically and stored in data, so the examiner
                // list is skipped; for example, one examiner with three products leads straight to
                // the product list.
                if (data.Subject.ExaminersWithProducts.Count == 1)
                {
                    data.Examiner = data.Subject.ExaminersWithProducts.First();
                    ToProductListScreen(data.Examiner.Products, data);
                }
                else
                {
                    EmitEvent(NavigationEvent.PRESENT_EXAMINER_LIST, data);
                }
            }
            else
            {
                ToProductListScreen(data.Subject.Products, data);
            }
        }

        /// <summary>
        /// Depending on the input either present nothing, single product, or multiple products.
        /// </summary>
        /// <param name="products">Product list.</param>
        /// <param name="data">Navigation data.</param>
        private void ToProductListScreen(IReadOnlyCollection<Product> products, NavigationData data)
        {
            // For example, 0 products emits nothing, 1 product sets data.Product and emits
            // PRESENT_PRODUCT, and 3 products set data.ProductList and emit PRESENT_PRODUCT_LIST.
            if (products == null || products.Count == 0) return;

            if (products.Count > 1)
            {
                data.ProductList = products;
                EmitEvent(NavigationEvent.PRESENT_PRODUCT_LIST, data);
            }
            else
            {
                data.Product = products.ElementAt(0);
                EmitEvent(NavigationEvent.PRESENT_PRODUCT, data);
            }
        }

        /// <summary>
        /// Tenet
        /// 1. A examiner can have products, it must concect with a subject object.
        /// 2. Products in the subject wherein the examier concects.
        /// 3. Or products without the examiner.
        /// </summary>
        private void OnExaminerSelected(NavigationData data)
        {
            var examiner = data.Examiner;
            if (examiner != null)
            {
                // An examiner without products falls back to the subject's products, so Subject
                // must also be set.
                if (examiner.Products != null && examiner.Products.Count > 0)
                {
                    ToProductListScreen(examiner.Products, data);
                }
                else
                {
                    ToProductListScreen(data.Subject.Products, data);
                }
            }
            else
            {
                // Without an examiner, the subject's products come first. Otherwise the examiner
                // from Examiners.SomeObject is stored and its products are used. If both are
                // empty, nothing is emitted.
                if (data.Subject.Products.Count > 0)
                {
                    ToProductListScreen(data.Subject.Products, data);
                }
                else if (data.Subject.Examiners != null && data.Subject.Examiners.Count > 0)
                {
                    examiner = data.Subject.Examiners.SomeObject;
                    data.Examiner = examiner;
                    ToProductListScreen(examiner.Products, data);
                }
            }
        }

        private void OnProductSelected(NavigationData data)
        {
            // The product is expected to be in data already and is forwarded unchanged.
            EmitEvent(NavigationEvent.PRESENT_PRODUCT, data);
        }

        private void EmitEvent(NavigationEvent naviEvent, NavigationData data)
        {
            // Without subscribers, every navigation result is dropped silently.
            if (Event != null)
            {
                Event(naviEvent, data);
            }
        }
    }
}
