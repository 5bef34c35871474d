/*
 * Errors of one check, in the order they were added; DisplayResult shows only the first.
 */
using System.Collections.Generic;

namespace Elvaren.Mobile.Controls.Components.Base
{
    public class ValidationResult
    {
        public IList<string> Errors { get; } = new List<string>();
    }
}
