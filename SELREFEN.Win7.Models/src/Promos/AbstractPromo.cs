/*
 * Base for promos: an expiration time and a URL to navigate to, plus AbstractModel's change
 * notification.
 */
using System;

namespace SELREFEN.Win7.Models.Promos
{
    public abstract class AbstractPromo : AbstractModel
    {
        protected AbstractPromo()
        {
            // Expiration starts at the latest possible DateTime until set.
            Expiration = DateTime.MaxValue;
        }
        public DateTime Expiration { get; set; }
        public string NavigateToUrl { get; set; }
    }
}
