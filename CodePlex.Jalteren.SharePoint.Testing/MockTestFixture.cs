/*
 * Fakes SPContext with Typemock Isolator on behalf of a parent SharePoint fixture. One overload
 * makes SPContext.Current resolve to a real SPWeb and its site collection, and the other returns a
 * recursive fake that the test can arrange further. Dispose calls Isolate.CleanUp to remove the
 * fakes.
 */
using System;
using Microsoft.SharePoint;
using TypeMock.ArrangeActAssert;

namespace CodePlex.Jalteren.SharePoint.Testing
{
    public class MockTestFixture : IDisposable
    {
        #region Private variables
        private bool isDisposed;
        #endregion

        #region Public constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MockTestFixture"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public MockTestFixture(SharePointTestFixture parent)
        {
            this.ParentTestFixture = parent;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets the parent test fixture.
        /// </summary>
        /// <value>The parent test fixture.</value>
        public SharePointTestFixture ParentTestFixture { get; private set; }
        #endregion

        #region Public methods
        /// <summary>
        /// Mocks the SharePoint context to return the context for the current web.
        /// </summary>
        /// <param name="web">The web.</param>
        public void MockSharePointContext(SPWeb web)
        {
            // Faking the statics first gives every SPContext static member a recursive-fake
            // default, and the WhenCalled lines below then override Current and its Web and Site
            // members.
            Isolate.Fake.StaticMethods<SPContext>(Members.ReturnRecursiveFakes);

            // Current returns a context obtained for the given web, and the next two lines pin its
            // Web to that web and its Site to the web's site collection.
            Isolate.WhenCalled(() => SPContext.Current).WillReturn(SPContext.GetContext(web));
            Isolate.WhenCalled(() => SPContext.Current.Web).WillReturn(web);
            Isolate.WhenCalled(() => SPContext.Current.Site).WillReturn(web.Site);
        }

        /// <summary>
        /// Mocks the SharePoint context.
        /// </summary>
        public SPContext MockSharePointContext()
        {
            // The fake answers any member with further fakes, so callers can arrange specific
            // values on the returned instance with WhenCalled.
            SPContext spContext = Isolate.Fake.Instance<SPContext>(Members.ReturnRecursiveFakes);
            Isolate.Fake.StaticMethods<SPContext>(Members.ReturnRecursiveFakes);
            Isolate.WhenCalled(() => SPContext.Current).WillReturn(spContext);

            return spContext;
        }
        #endregion

        #region Implementation of IDisposable
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    // CleanUp clears Isolator fakes for the whole test, not only the ones this
                    // instance set up.
                    Isolate.CleanUp();
                }
            }

            isDisposed = true;
        }
        #endregion
    }
}
