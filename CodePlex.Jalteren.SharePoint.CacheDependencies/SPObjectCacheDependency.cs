using System;
using System.Timers;
using System.Web.Caching;

namespace CodePlex.Jalteren.SharePoint.CacheDependencies
{
    /// <summary>
    /// Abstract implementation of <see cref="CacheDependency"/>.
    /// </summary>
    public abstract class SPObjectCacheDependency : CacheDependency
    {
        #region Fields

        /// <summary>
        /// Internal timer.
        /// </summary>
        private readonly Timer timer;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Event args implementing the <see cref="SPObjectCacheDependencyEventArgs"/>.
        /// </summary>
        protected abstract SPObjectCacheDependencyEventArgs EventArgs { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets a unique id for the <see cref="CacheDependency"/>.
        /// </summary>
        /// <returns>A string containing a unique id for this dependency.</returns>
        public abstract override string GetUniqueID();

        /// <summary>
        /// Rechecks the state of the object referenced by the SharePoint site specified in <see cref="EventArgs"/>.
        /// </summary>
        /// <param name="source">The object to recheck.</param>
        /// <returns>true if the object has changed; otherwise false.</returns>
        protected abstract bool HasObjectChanged(object source);

        /// <summary>
        /// Initializes a new instance of the <see cref="SPObjectCacheDependency"/> class.
        /// </summary>
        /// <param name="interval">The time in milliseconds between checks.</param>
        protected SPObjectCacheDependency(double interval)
        {
            this.timer = new Timer(interval)
                             {
                                 AutoReset = true, 
                             };

            this.timer.Elapsed += this.OnTimerElapsed;
            this.timer.Start();
        }

        /// <summary>
        /// Stops and releases the timer when the dependency is disposed, which happens when its
        /// cache entry changes, expires or is removed.
        /// </summary>
        protected override void DependencyDispose()
        {
            this.timer.Dispose();
            base.DependencyDispose();
        }

        #endregion Methods

        /// <summary>
        /// Method that gets called when <see cref="Timer"/> has elapsed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="ElapsedEventArgs"/> instance containing the event data.</param>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                using (var site = new Microsoft.SharePoint.SPSite(this.EventArgs.SiteId))
                {
                    using (var web = site.OpenWeb(this.EventArgs.WebId))
                    {
                        var list = web.Lists[this.EventArgs.ListId];
                        if (this.EventArgs.ItemId < 1)
                        {
                            this.ObjectChanged(list);
                        }
                        else
                        {
                            this.ObjectChanged(list.GetItemById(this.EventArgs.ItemId));
                        }
                    }
                }
            }
            catch (ArgumentException)
            {
                this.ObjectChanged(null);
            }
        }

        /// <summary>
        /// Recheck whether the object in <see cref="EventArgs"/> has changed and if so;
        /// it shuts down the timer and notifies the <see cref="CacheDependency"/>.
        /// </summary>
        private void ObjectChanged(object source)
        {
            if (source == null || this.HasObjectChanged(source))
            {
                this.timer.Stop();
                this.NotifyDependencyChanged(this, this.EventArgs);
            }
        }
    }
}
