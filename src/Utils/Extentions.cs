/*
 * Static helpers for the mapping code: NestFlatClasses builds a ClassModel tree from flat class
 * DTOs, the two dialog helpers return a chosen JSON path or throw OperationCanceledException, and
 * UpdateClassMapping writes one class's parameter mappings into a ProjectMappingDto. The rest
 * bridge WPF and Win32 for window ownership and icon images.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using Tallenex.InfiniSync.Core.Models;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Tallenex.Pelvodor.Mui;
using Tallenex.InfiniBim.ClassifierAPI.DTO;
using Tallenex.InfiniBim.SyncApi.DTO.Imports;
using Tallenex.InfiniBim.SyncApi.DTO.Mappings;
using MessageBox = System.Windows.MessageBox;

namespace Tallenex.InfiniSync.Core.Utils
{
    public static class Extentions
    {
        /// <summary>
        /// Frees a GDI object handle; SetLastError lets a failure be reported through
        /// Win32Exception.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// The first class's Id picks the mode: with Ids, children are linked by ParentId; without
        /// Ids, they are linked by code prefix. length is the depth given to each ClassModel,
        /// starting at 1.
        /// </summary>
        public static ObservableCollection<ClassModel> NestFlatClasses(this string tableId, FlatClassDto[] classes, int length = 1, string parentId = "0")
        {
            if (!classes.Any())
                return new ObservableCollection<ClassModel>();

            if (classes.First().Id != null)
            {
                // For example, A (Id 1, ParentId 0) and B (Id 2, ParentId 1): this call keeps A,
                // and A's recursion on the rest, [B], with parentId 1 keeps B.
                var root = classes.Where(x => x.ParentId == parentId).ToArray();

                var res = root.Select(x =>
                    new ClassModel(length, tableId, NestFlatClasses(tableId, classes.Except(root).ToArray(), length + 1, x.Id)) { Dto = x, ElementGuids = new ObservableCollection<string>(x.ElementIds) }).ToArray();

                return new ObservableCollection<ClassModel>(res);
            }

            // Codes of exactly this length become nodes, and their children come from codes that
            // share their prefix. For example, 1, 11, 12 and 2 give 1 (with 11 and 12) and 2; 123
            // beside only 1 is not placed.
            var cats = classes.Where(x => x.Code.Length == length).Select(x => new ClassModel(length, tableId,
                NestFlatClasses(tableId, classes.Where(y => y.Code.StartsWith(x.Code)).ToArray(), length + 1, "0")) { Dto = x, ElementGuids = new ObservableCollection<string>(x.ElementIds) });

            return new ObservableCollection<ClassModel>(cats);
        }

        /// <summary>
        /// Makes the native window behind handle the owner of this WPF window.
        /// </summary>
        public static void SetWindowOwner(this Window window, IntPtr handle)
        {
            WindowInteropHelper x = new WindowInteropHelper(window);
            x.Owner = handle;
        }

        public static ImageSource ToImageSource(this Icon icon)
        {
            Bitmap bitmap = icon.ToBitmap();
            IntPtr hBitmap = bitmap.GetHbitmap();
            // GetHbitmap makes a separate GDI bitmap, so the managed Bitmap can be disposed before
            // the copy below.
            bitmap.Dispose();

            ImageSource wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap,
                IntPtr.Zero,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            // CreateBitmapSourceFromHBitmap copies the pixels, so the GDI handle is freed here;
            // skipping this would leak a GDI object on each call.
            if (!DeleteObject(hBitmap))
            {
                throw new System.ComponentModel.Win32Exception();
            }

            return wpfBitmap;
        }


        public static string GetAppConfing()
        {
            var appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var mainAppDataFolder = Path.Combine(appDataFolder, "PELVODOR");

            return mainAppDataFolder;
        }

        public static string OpenMappingFile()
        {
            string res = null;
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.AddExtension = true;
            dialog.DefaultExt = ".json";
            dialog.Filter = "Mapping file (*.json)|*.json|All files (*.*)|*.*";
            dialog.FilterIndex = 0;

            // FileOk fires only on a confirmed pick, so a cancelled dialog leaves res null and
            // ends in the exception below, which InitNewFile catches.
            dialog.FileOk += (sender, args) => { res = dialog.FileName; };

            dialog.ShowDialog();

            if (res != null)
                return res;

            throw new OperationCanceledException("No file selected");
        }

        public static string CreateMappingFile(AppPlatform platform, string project)
        {
            string res = null;
            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.AddExtension = true;
            // The suggested name is the platform, a dash, and the lower-cased project name with
            // spaces turned into underscores; project "My Project" ends the name in "-my_project",
            // and AddExtension adds .json.
            dialog.FileName = platform.ToString() + "-" + project.ToLowerInvariant().Replace(" ", "_");
            dialog.DefaultExt = ".json";
            dialog.Filter = "Mapping file (*.json)|*.json|All files (*.*)|*.*";
            dialog.FilterIndex = 0;
            dialog.FileOk += (sender, args) => { res = dialog.FileName; };

            dialog.ShowDialog();

            if (res != null)
                return res;

            throw new OperationCanceledException("No file selected");
        }

        public static string NameWithoutExt(this FileInfo file)
        {
            // Cuts Extension, which includes its dot, off the end: map.001.json gives map.001, and
            // a name with no extension stays whole.
            return file.Name.Remove(file.Name.Length - file.Extension.Length, file.Extension.Length);
        }

        /// <summary>
        /// Mutates and returns projectMap. The table entry is removed and added again, which moves
        /// it to the end of the list; a class with the same code is replaced, and only rows with a
        /// SelectedParameter are kept.
        /// </summary>
        public static ProjectMappingDto UpdateClassMapping(this ProjectMappingDto projectMap, IEnumerable<MappingModel> mappings, ClassifierTableModel classSystem, ClassModel model)
        {
            var sysTable = projectMap.SystemTableMapping.FirstOrDefault(x => x.SystemTableId == classSystem.TableId.ToString());
            projectMap.SystemTableMapping.Remove(sysTable);

            //create new
            if (sysTable == null)
                sysTable = new SystemTableMappingDto()
                {
                    ClassMappings = new List<ClassMappingDto>(),
                    SystemTableId = classSystem.TableId.ToString(),
                    SystemId = classSystem.SystemId.ToString(),
                    SystemName = classSystem.SystemName,
                    SystemTableName = classSystem.TableName

                };

            var catmap = sysTable.ClassMappings.FirstOrDefault(x => x.ClassCode == model.Dto.Code);

            if (catmap != null)
                sysTable.ClassMappings.Remove(catmap);


            var catmap1 = new ClassMappingDto();

            catmap1.ParameterMapping = mappings.Where(x => x.SelectedParameter != null).Select(x => x.ToDto()).ToArray();
            catmap1.ClassCode = model.Dto.Code;
            catmap1.ClassName = model.Dto.Name;


            sysTable.ClassMappings.Add(catmap1);
            projectMap.SystemTableMapping.Add(sysTable);

            return projectMap;
        }

        public static ImportClassificationTableDto GetClassTableDTO(ClassifierDto system, TableDto table, ClassDto[] classes)
        {
            var res = new ImportClassificationTableDto()
            {
                SystemName = system.Title,
                SystemId = system.Id,
                TableName = table.Title,
                TableId = table.Id,
                Classes = classes
            };

            return res;
        }
    }
}
