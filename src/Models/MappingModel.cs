/*
 * Pairs one definition from a DTO with a category and parameter chosen from the sync categories,
 * and turns a complete pair back into a ParameterMappingDto. The second constructor restores a
 * saved mapping by matching the category name first, then the parameter name within that
 * category's list. Setting SelectedCategory raises notices for Valid and Parameters, while setting
 * SelectedParameter raises a notice for Valid.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Tallenex.InfiniBim.SyncApi.DTO.Imports;
using Tallenex.InfiniBim.SyncApi.DTO.Mappings;
using Tallenex.InfiniSync.Core.Interfaces;
using Tallenex.InfiniSync.Core.Utils;

namespace Tallenex.InfiniSync.Core.Models
{
    public class MappingModel : ChangingModel
    {
        public MappingModel(DefinitionDto dto, System.Collections.Generic.IEnumerable<ISyncCategory> categories)
        {
            _dto = dto;
            Categories = new ObservableCollection<ISyncCategory>(categories);
        }

        public MappingModel(DefinitionDto dto, System.Collections.Generic.IEnumerable<ISyncCategory> categories, ParameterMappingDto mapping)
        {
            _dto = dto;
            Categories = new ObservableCollection<ISyncCategory>(categories);
            // Names must match exactly. If the category is missing, neither selection is made; if
            // only the parameter is missing, the category stays selected and Valid is false.
            SelectedCategory = Categories.FirstOrDefault(x => x.Name == mapping.CategoryName);
            if (SelectedCategory != null)
            {
                // Parameters is read only after SelectedCategory is set, because it is built from
                // that category.
                var selected = Parameters.FirstOrDefault(x => x.Name == mapping.PropertyName);
                if (selected != null)
                {
                    SelectedParameter = selected;
                }
            }
        }
        
        /// <summary>
        /// Selects the parameter named like the definition inside the category named Element, and
        /// sets both only when both are found; otherwise the current selection is left as it is.
        /// </summary>
        void AutoMapping()
        {
            // va chercher dans catgéorie "element" un paramètre portant le même nom
            var el = Categories.FirstOrDefault(x => x.Name == "Element");
            if (el != null)
            {
                var param = el.Parameters.FirstOrDefault(x => x.Name == _dto.Name);
                if (param != null)
                {
                    SelectedCategory = el;
                    SelectedParameter = param;
                }
            }
        }

        public bool TypeIDCriteria { get; set; }

        public string Key => _dto.Key;
        /// <summary>
        /// Name and InfiniName both read the DTO's Name, and setting Name writes straight to the
        /// DTO without raising any notice.
        /// </summary>
        public string Name { get => _dto.Name;
            set
            {
                _dto.Name = value;
            } }
        public string InfiniName { get => _dto.Name;}
        public string Code => _dto.Code;

        /// <summary>
        /// For example, Code A1 and Name Wall give "[A1] Wall".
        /// </summary>
        public string DisplayName => $"[{Code}] {Name}";

        private ISyncCategory _selectedCategory;

        public ISyncCategory SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                // Changing the category leaves SelectedParameter as it was.
                if (Equals(value, _selectedCategory)) return;
                _selectedCategory = value;
                OnPropertyChanged(nameof(SelectedCategory));
                OnPropertyChanged(nameof(Valid));
                OnPropertyChanged(nameof(Parameters));
            }
        }

        private ISyncParameter _selectedParameter;

        public ISyncParameter SelectedParameter
        {
            get => _selectedParameter;
            set
            {
                if (Equals(value, _selectedParameter)) return;
                _selectedParameter = value;
                OnPropertyChanged(nameof(SelectedParameter));
                OnPropertyChanged(nameof(Valid));
            }
        }

        public ObservableCollection<ISyncParameter> Parameters
        {
            get
            {
                // A new collection is built on every read, so each read reflects the category's
                // current parameters and changes made to a returned list are not kept.
                if (SelectedCategory == null)
                    return new ObservableCollection<ISyncParameter>(new ISyncParameter[] { });
                return new ObservableCollection<ISyncParameter>(SelectedCategory.Parameters);
            }
        }

        public bool Valid => SelectedCategory != null && SelectedParameter != null;

        public ObservableCollection<ISyncCategory> Categories { get; private set; }
        private DefinitionDto _dto;


        /// <summary>
        /// Returns null whenever Valid is false. Key and Code come from the definition, not from
        /// the user's selections.
        /// </summary>
        public ParameterMappingDto ToDto()
        {
            if (_selectedCategory == null || _selectedParameter == null)
                return null;
            return new ParameterMappingDto
            {
                CategoryName = SelectedCategory.Name,
                PropertyName = _selectedParameter.Name,
                Key = _dto.Key,
                Code = _dto.Code
            };
        }
    }
}
