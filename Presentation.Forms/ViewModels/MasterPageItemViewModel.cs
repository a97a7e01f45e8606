/*
 * Holds one navigation menu entry: title, icon and the page type it opens.
 */
using System;

namespace Presentation.Forms.ViewModels
{
    public class MasterPageItemViewModel
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
    }
}
