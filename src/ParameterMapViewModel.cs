/*
 * Carries a mapping model and three commands that the creating code assigns after construction, so
 * the view can bind to them.
 */
using System.Windows.Input;

namespace Tallenex.InfiniSync.Core
{
    public class ParameterMapViewModel
    {
        public CategoryMapModel Model { get; set; }
        public ICommand Cancel { get; set; }
        public ICommand Save { get; set; }
        public ICommand AddNewDefinition { get; set; }

        public ParameterMapViewModel(CategoryMapModel model)
        {
            Model = model;
        }
    }
}
