/*
 * Keeps a tree of systems and their member elements for one project and system type in step with
 * the sync API, then mirrors each change in the local models. Choosing a system type queries the
 * server and rebuilds SystemModels through BuildSystemModels, which nests SysElementModel nodes by
 * following each DTO's Elements. The commands built in the constructor read SelectedSystems, which
 * UpdateSystemSelected fills from the view's multi-selection, and SelectedSystemType. Most of them
 * send ImportDto requests and then edit the tree in place. MoveSystem only detaches systems onto a
 * private stack, and PasteSystem later pops them under one selected system and reparents them on
 * the server. The injected selector and zoomer reflect the selection in the model view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Localization = Tallenex.Pelvodor.Mui.Localization;
using Tallenex.InfiniBim.SyncApi.DTO.Imports;
using Tallenex.InfiniSync.Core.Interfaces;
using Tallenex.InfiniSync.Core.Models;
using Tallenex.InfiniSync.Core.Utils;
using Tallenex.InfiniBim.SyncApi;

namespace Tallenex.InfiniSync.Core.Systems
{
  public class SystemsViewModel:ChangingModel
  {

    /// <summary>
    /// Backing field for the multi-selection. It can be null, and the getter hides that.
    /// </summary>
    private IEnumerable<SysElementModel> _selectedSystems;

    public IEnumerable<SysElementModel> SelectedSystems
    {
      get
      {
        // An empty array stands in for null so the command predicates and LINQ calls such as
        // First, Count and Any can run before anything is selected. RemoveFromSystem sets the
        // selection back to null when the root list empties.
        if (_selectedSystems == null)
          return new SysElementModel[0];
        return _selectedSystems;
      }
      set
      {
        if (Equals(value, _selectedSystems))
          return;
        _selectedSystems = value;
        OnPropertyChanged(nameof(SelectedSystems));
      }
    }
    private IEnumerable<SysElementModel> _selectedSystemElements;

    /// <summary>
    /// Holds the direct children of every selected system, flattened. Unlike SelectedSystems, its
    /// getter can return null.
    /// </summary>
    public IEnumerable<SysElementModel> SelectedSystemElements
    {
      get { return _selectedSystemElements; }
      set
      {
        if (Equals(value, _selectedSystemElements))
          return;
        _selectedSystemElements = value;
        OnPropertyChanged(nameof(SelectedSystemElements));
      }
    }

    /// <summary>
    /// Shared session data: the API client, the project, classifiers, system types, the root window
    /// and the selection and zoom toggles. Every server call takes Project.Id from it.
    /// </summary>
    public SyncState state { get; private set; }
    private SysElementModel _selectedElement;
    private ISimpleSelector _selector;
    private IElementZoomer _zoom;
    private ObservableCollection<SysElementModel> _systemModels;
    private SystemTypeDto _selectedSystemType;

    public SysElementModel SelectedElement
    {
      get { return _selectedElement; }
      set
      {
        if (Equals(value, _selectedElement))
          return;
        _selectedElement = value;
        OnPropertyChanged(nameof(SelectedElement));
        // Only a non-null element goes to the selector, as a one-id array, so clearing the
        // selection leaves the model view's selection as it was.
        if (value!=null)
        _selector.Select(new[] { value.Id });
      }
    }

    /// <summary>
    /// Used as the relation type in relate, unrelate and reparent queries. Reading it with no
    /// system type selected fails with a null reference.
    /// </summary>
    private string _systemType => SelectedSystemType.Id;
    public ICommand LoadSystems { get; set; }

    public SystemTypeDto SelectedSystemType
    {
      get { return _selectedSystemType; }
      set
      {
        if (Equals(value, _selectedSystemType))
          return;
        _selectedSystemType = value;
        OnPropertyChanged(nameof(SelectedSystemType));
        // A new non-null type queries the server synchronously for that type's systems and
        // replaces SystemModels as a whole. Setting null keeps the previous tree.
        if (value != null)
        {
          var systems = state.SyncApi.Query(QueryFactory.GetSystems(state.Project.Id, value.Id));
          SystemModels = new ObservableCollection<SysElementModel>(BuildSystemModels(systems.Systems));
        }
      }
    }

    

    /// <summary>
    /// Holds systems cut by MoveSystem until PasteSystem runs. Several moves before a paste add up,
    /// and the system pushed last is pasted first.
    /// </summary>
    Stack<SysElementModel> _systemClipBoard=new Stack<SysElementModel>();
    public SystemsViewModel(SyncState state,ISimpleSelector selector,IElementZoomer zoomer)
    {

      _zoom = zoomer;
      this.state = state;
      _selector = selector;
      // Opens a modal dialog. On confirm it creates the type on the server, adds the returned DTO
      // to state.SystemTypes and selects it, and selecting it loads that type's systems.
      CreateSystemType=new GenericCommand(p =>
      {
        var view=new SystemTypeView();
        var vm = new SystemTypeViewModel();
        vm.Cancel = new GenericCommand(pp=>view.Close(),"Cancel");
        vm.Action=new GenericCommand(pp =>
        {
          var res = state.SyncApi.Import<ImportDto>(new ImportDto() {ImportType = "system-type",SystemType = new SystemTypeDto(){Action = "create",Name = vm.Name},Project = state.Project.Id});
          state.SystemTypes.Add(res.SystemType);
          SelectedSystemType = res.SystemType;
          view.Close();
        },"Create Type");
        view.SetWindowOwner(state.RootWindow);
        view.DataContext = vm;
        view.SizeToContent = SizeToContent.WidthAndHeight;
        view.ShowDialog();
      },()=>state.IsConnected, "CreateSystemType");

      EditSystemType = new GenericCommand(p =>
      {
        var view = new SystemTypeView();
        var vm = new SystemTypeViewModel();
        vm.Cancel = new GenericCommand(pp => view.Close(), "Cancel");
        vm.Action = new GenericCommand(pp =>
         {
           var res = state.SyncApi.Import<ImportDto>(new ImportDto()
           {
             ImportType = "system-type",
             SystemType = new SystemTypeDto()
             {
               Action = "update",
               Name = vm.Name,
               Id = SelectedSystemType.Id
             },
             Project = state.Project.Id
           });
           // Replacing the entry at the same index keeps the list order. Selecting the returned
           // DTO reloads the systems when it compares unequal to the old one.
           var i = state.SystemTypes.IndexOf(SelectedSystemType);
           state.SystemTypes.RemoveAt(i);
           state.SystemTypes.Insert(i, res.SystemType);
           SelectedSystemType = state.SystemTypes[i];
           view.Close();
         }, "Update Type");
        // Fills the dialog with the current name before it is shown.
        vm.Name = SelectedSystemType.Name;
        view.SetWindowOwner(state.RootWindow);
        view.DataContext = vm;
        view.SizeToContent = SizeToContent.WidthAndHeight;
        view.ShowDialog();
      }, () => SelectedSystemType!=null, "CreateSystemType");

      // Expects the view's selected items as a Collection<object> and ignores any other parameter.
      // The lazy Cast throws when it is enumerated if an item is not a SysElementModel.
      UpdateSystemSelected = new GenericCommand(async p =>
      {
        // Makes WPF re-evaluate CanExecute on the commands, because their predicates depend on
        // SelectedSystems.
        CommandManager.InvalidateRequerySuggested();
        if (p is Collection<object> collection)
        {
          var enumerable = collection.Cast<SysElementModel>();
          SelectedSystems = enumerable;
          SelectedSystemElements = _selectedSystems.SelectMany(x=>x.SubElements);
          if (state.ModelSelectionEnabled)
          {
            // The AllElements of every selected system go to the selector in one awaited call, and
            // only when model selection is enabled.
            var elements = enumerable.SelectMany(x => x.AllElements).ToArray();
            await selector.Select(elements);
          }

          if (state.ModelInstaZoomEnabled)
          {
            _zoom.FocusCurrentSelection();
          }
        }

      }, "UpdateSystemSelected");
      RemoveFromSystem = new GenericCommand(p =>
      {
        
        // The predicate ensures that all selected systems share this parent, so a single unrelate
        // call covers all of them.
        var parent=SelectedSystems.First().Parent;
        if (parent != null)
        {
          var rem = QueryFactory.UnrelateSystemsQ(state.Project.Id, parent.Id, SelectedSystems.Select(x => x.Id).ToArray(), _systemType);
          var res=state.SyncApi.Import<ImportDto>(rem);
          foreach (var selectedSystem in SelectedSystems.ToArray())
          {
            parent.SubElements.Remove(selectedSystem);
          }
        }
        else
        {
          // Root systems have no parent to leave. Each one has its own sub-element links removed
          // on the server and is then dropped from the top-level list. Once that list is empty,
          // the selection is cleared and the loop stops.
          foreach (var selectedSystem in SelectedSystems.ToArray())
          {
            var rem = QueryFactory.UnrelateSystemsQ(state.Project.Id, selectedSystem.Id, selectedSystem.SubElementIds, _systemType);
            var res=state.SyncApi.Import<ImportDto>(rem);
            if (SystemModels.Contains(selectedSystem))
            {
              SystemModels.Remove(selectedSystem);
              if (SystemModels.Count == 0)
              {
                SelectedSystems = null;
                break;
              }
            }
          }
        }
      }, () =>
      {
        // Enabled only for a non-empty selection whose members all have the same Parent reference,
        // with null standing for root. Example: two root systems give true, while one root system
        // and one nested system give false.
        if (SelectedSystems.FirstOrDefault() == null)
          return false;
        var first = SelectedSystems.First().Parent;
        return SelectedSystems.Aggregate(true, (b, model) => b && model.Parent == first);
      }, "RemoveFromSystem");

      CreateMetaElement = new GenericCommand(p =>
        {
          // With nothing selected this is null and the new system is created at root. The
          // predicate allows at most one selected system.
          var selectedParent = SelectedSystems.FirstOrDefault();
          var view = new MetaSystemView();
          var vm = new MetaSystemViewModel(state.Classifiers, selectedParent);
          vm.Tables = state.Classifiers;
          vm.Cancel = new GenericCommand(pp => view.Close(), "Cancel Create System");
          vm.SaveSystem = new GenericCommand(pp =>
          {
            try
            {
              // Creation takes three calls: create the system, classify it with the chosen table
              // and class, then read back its fields.
              var createSys = new ImportDto
              {
                ImportType = "system",
                Project = state.Project.Id,
                System = new SystemDto
                {
                  Title = vm.SysElement.ProductName,
                  Action = "create"
                }
              };
              if (selectedParent!=null)
              {
                createSys.System.ParentId = selectedParent.Id;
                createSys.System.ParentRelationType = _systemType;
              }
              var scSys = state.SyncApi.Import<ImportDto>(createSys);
              // A response without an id is reported, and nothing is added to the tree.
              if (scSys.System.Id == null)
              {
                Trace.TraceError(Localization.GetString("messageFailedToCreateMetaSystem", "Failed to create Meta System"));
                MessageBox.Show(Localization.GetString("messageUpdateFailed", "Update Failed"));
              }
              else
              {
                var cmd = state.SyncApi.Import(QueryFactory.ClassifyElements(state.Project.Id,
                  vm.SelectedTable.ID, vm.SelectedClass.Dto.Code,new []{scSys.System.Id}));
                Trace.TraceInformation("System Classification...");
                Trace.TraceInformation(cmd);
                // Reads the class code, product id and name back from the server, so the new node
                // shows the stored values and not the dialog input.
                var re= state.SyncApi.Query(QueryFactory.GetElementsById(state.Project.Id, new[] {scSys.System.Id},new []{"ICI_Class_Code", "IDP_Product_ID", "IDN_Product_Name"})).Elements.FirstOrDefault();
                // Raised inside the try block, so the catch below reports it as the same generic
                // update failure.
                if (re == null)
                  throw new ObjectNotFoundException("Element Query failed");
                var nm=new SysElementModel(selectedParent)
                  {
                    Id = scSys.System.Id,
                    ProductID = re["IDP_Product_ID"].Value,
                    ProductName = re["IDN_Product_Name"].Value,
                    IsoCategory = re["ICI_Class_Code"].Value
                  };
                
                if (SelectedSystems.Any())
                {
                  selectedParent.SubElements.Add(nm);
                }
                else
                {
                  SystemModels.Add(nm);
                }
              }
            }
            catch
            {
              // Any exception from the calls above ends up here. The dialog closes after both
              // success and failure.
              MessageBox.Show(Localization.GetString("messageUpdateFailed", "Update Failed"));
            }

            view.Close();
          }, () => vm.SelectedClass != null, "Create system");
          view.DataContext = vm;
          view.SizeToContent = SizeToContent.WidthAndHeight;
          view.ShowDialog();
        }, () => SelectedSystems.Count() < 2 && state.IsConnected && SelectedSystemType != null,
        "CreateMetaElement");

      EditSystem = new GenericCommand(p =>
      {
        // The predicate guarantees exactly one selected system.
        var SelectedSystem = SelectedSystems.First();
        var view=new MetaSystemView();
        view.Icon=Resource1.InfiniBIM_16x16.ToImageSource();
        var vm = new MetaSystemViewModel(SelectedSystem,state.Classifiers);
        vm.Cancel=new GenericCommand(pp=>view.Close(),"Cancel Edit System");
        vm.SaveSystem=new GenericCommand(pp=>
        {
          // Writes only the product name parameter. Classification is sent afterwards as a
          // separate import.
          var command = new ImportDto() {ImportType = "elements", Project = state.Project.Id,Elements = new []{new SyncElementDto() {UniqueId = SelectedSystem.Id,Params = new []{new ParamDto(){Name="Product Name",Key = "IDN_Product_Name",FullCode = "IDN",Value = vm.SysElement.ProductName}}}}};
          var c=state.SyncApi.Import(command);
          Console.WriteLine( c);
          var cmd = state.SyncApi.Import(QueryFactory.ClassifyElements(state.Project.Id,
            vm.SelectedTable.ID, vm.SelectedClass.Dto.Code,new []{SelectedSystem.Id}));
          Trace.TraceInformation("System Classification...");
          Trace.TraceInformation(cmd);
          var re= state.SyncApi.Query(QueryFactory.GetElementsById(state.Project.Id, new[] {SelectedSystem.Id},new []{"ICI_Class_Code", "IDP_Product_ID", "IDN_Product_Name"})).Elements.FirstOrDefault();
          // No catch surrounds this handler, so the exception reaches the command's caller and
          // view.Close is skipped.
          if (re == null)
            throw new ObjectNotFoundException("Element Query failed");
          // Updates the selected model in place instead of rebuilding the tree.
          SelectedSystem.ProductID = re["IDP_Product_ID"].Value;
          SelectedSystem.ProductName = re["IDN_Product_Name"].Value;
          SelectedSystem.IsoCategory = re["ICI_Class_Code"].Value;

          view.Close();
        }, () => vm.SelectedClass != null,"Update system");
        view.DataContext = vm;
        view.SizeToContent = SizeToContent.WidthAndHeight;
        view.ShowDialog();
      },() => SelectedSystems.Count()==1, "EditSystem");
      AddElementToSystem = new GenericCommand(async p =>
      {

        try
        {
          var SelectedSystem = SelectedSystems.First();
          var siblings = SelectedSystem.SubElementIds;
          // The list includes the system itself, because AncestorIds starts at the child. Example:
          // for C under B under A it yields C, B, A, and picking any of those three ids counts as
          // circular.
          var ancesters = AncestorIds(SelectedSystem);
          if (!string.IsNullOrWhiteSpace(SelectedSystem.Id))
          {
            // The ids come from the current selection in the model view.
            var ids = await selector.GetSelectedAsync();
            // The circular warning fires when any picked id is this system or one of its
            // ancestors. With an empty pick, Aggregate without a seed throws, and the general
            // catch below reports it.
            if (ids.Select(x=>ancesters.Contains(x)).Aggregate((b,b1)=> b | b1))
            {

              MessageBox.Show(Localization.GetString("messageCircularRelationshipNotAllowed",
                "Circular relationship is not allowed"));
              return;
            }
            // Searches the whole tree, at any depth, for picked ids that already belong somewhere.
            var dups = findElements(SystemModels, ids).ToArray();
            if (dups.Any())
            {
              string dupsString = string.Join("\r\n",
                dups.Select(x => string.Format(Localization.GetString("messageItemParentOf", "{0} parent of {1}"), x.ProductID, x.Parent?.ProductID ?? "root")));
              var dupresult = MessageBox.Show($"{dupsString}\r\n\r\n{Localization.GetString("messageReassingToNewSystemQuestion","Reassign them to new system?")}",
                Localization.GetString("labelDuplicateFound","Duplicates found:"),
                MessageBoxButton.YesNoCancel);
              // Yes moves the duplicates here and relates the rest, No relates only the
              // non-duplicates, and Cancel throws OperationCanceledException, which the first
              // catch below swallows.
              switch (dupresult)
              {
                case MessageBoxResult.Yes:
                  foreach (var dup in dups.ToArray())
                  {
                    // Each duplicate is reparented on the server before it is removed from its old
                    // place in the local tree.
                    var dupCommand = QueryFactory.ResetSystemParentQ(state.Project.Id, SelectedSystem.Id, dup.Id, _systemType);
                    var dupres = await state.SyncApi.ImportAsync<ImportDto>(dupCommand);
                    if (dup.Parent != null)
                    {
                      dup.Parent.SubElements.Remove(dup);
                    }
                    else
                    {
                      SystemModels.Remove(dup);
                    }
                  }

                  // The relate call covers only non-duplicate ids, but GetSystemData below fetches
                  // all picked ids, so the moved duplicates reappear under this system as new
                  // models.
                  var command = QueryFactory.RelateSystemsQ(state.Project.Id, SelectedSystem.Id,
                    ids.Except(dups.Select(x => x.Id)).ToArray(), _systemType);
                  var resYes = await state.SyncApi.ImportAsync<ImportDto>(command);
                  var elements = GetSystemData(state.SyncApi, ids, state.Project.Id, SelectedSystem);
                  foreach (var elementModel in elements)
                  {
                    SelectedSystem.SubElements.Add(elementModel);
                  }

                  break;
                case System.Windows.MessageBoxResult.No:
                  var resNo = await state.SyncApi.ImportAsync<ImportDto>(
                    QueryFactory.RelateSystemsQ(state.Project.Id, SelectedSystem.Id,
                      ids.Except(dups.Select(x => x.Id)).ToArray(), _systemType));
                  var elementsNoDups = GetSystemData(state.SyncApi,
                    ids.Except(dups.Select(x => x.Id)).ToArray(),
                    state.Project.Id, SelectedSystem);
                  foreach (var elementModel in elementsNoDups)
                  {
                    SelectedSystem.SubElements.Add(elementModel);
                  }

                  break;
                case System.Windows.MessageBoxResult.Cancel:
                  throw new OperationCanceledException();
              }
            }
            else
            {
              // Here dups is empty, so Except removes nothing and every picked id is related.
              var command = QueryFactory.RelateSystemsQ(state.Project.Id, SelectedSystem.Id,
                ids.Except(dups.Select(x => x.Id)).ToArray(), _systemType);
              var res = await state.SyncApi.ImportAsync<ImportDto>(command);
              var elements = GetSystemData(state.SyncApi, ids, state.Project.Id, SelectedSystem);
              foreach (var elementModel in elements)
              {
                SelectedSystem.SubElements.Add(elementModel);
              }
            }


            // Tells only the direct parent to refresh its ElementCount and AllElements bindings.
            // Levels higher up are not notified.
            var parent = SelectedSystem.Parent;
            if (parent != null)
            {
              parent.OnPropertyChanged(nameof(SysElementModel.ElementCount));
              parent.OnPropertyChanged(nameof(SysElementModel.AllElements));
            }
          }
        }
        catch (OperationCanceledException)
        {

        }
        catch (Exception e)
        {
          // Errors other than cancellation are written to the console and shown with their stack
          // trace.
          Console.WriteLine("{0} : {1}", e.Message, e.StackTrace);
          MessageBox.Show($"{e.Message} : {e.StackTrace}");
        }
      }, () =>
      {
        int count = SelectedSystems.Count();
        return count==1;
      }, "AddElementToSystem");
      MoveSystem = new GenericCommand(p =>
      {
        // The predicate ensures a common parent, so the first system's parent applies to every
        // selected system.
        var systems = SelectedSystems.First();
        foreach (var systemModel in SelectedSystems)
        {
          // Pushes in selection order, so PasteSystem reattaches the systems in reverse order.
          _systemClipBoard.Push(systemModel);
        }

        // Removal here is local only. The server relation changes only when PasteSystem runs.
        var parent = systems.Parent;
        if (parent != null)
        {
          // Iterates a snapshot, since SelectedSystems may be a lazy sequence over the bound
          // selection, which changes as items leave the tree.
          foreach (var sys in SelectedSystems.ToArray())
          {
            parent.SubElements.Remove(sys);
          }
        }
        else
        {
          foreach (var sys in SelectedSystems.ToArray())
          {
            SystemModels.Remove(sys);
          }
        }
      }, () =>
      {
        if (SelectedSystems.FirstOrDefault() == null)
          return false;
        var first = SelectedSystems.First().Parent;
        return SelectedSystems.Aggregate(true, (b, model) => b && model.Parent == first);
      }, "MoveSystem");
      PasteSystem = new GenericCommand(p =>
      {
        // Drains the stack. Each popped system is reparented on the server with the new-parent
        // action and then attached under the single selected system.
        while (_systemClipBoard.Count>0)
        {
          var systems = _systemClipBoard.Pop();
          var parent = SelectedSystems.First();
          try
          {
            var cmd = new ImportDto
            {
              ImportType = "system", Project = state.Project.Id, System = new SystemDto
              {
                Id = systems.Id, ParentId = parent.Id,ParentRelationType=_systemType,
                Action = "new-parent"
              }
            };
            var res = state.SyncApi.Import<ImportDto>(cmd);
            systems.Parent = parent;
            parent.SubElements.Add(systems);
          }
          catch (Exception e)
          {
            // A failed system goes back on the stack, so it and any systems not yet popped stay
            // available for another paste. The exception is then rethrown.
            _systemClipBoard.Push(systems);
            throw e;
          }
        }
      }, () => SelectedSystems.Count() == 1, "PasteSystem");
    }



    public GenericCommand EditSystemType { get; set; }

    public GenericCommand CreateSystemType { get; set; }

    void RecusiveRemoveElementRelations(SysElementModel parent, SysElementModel[] systems)
    {
      foreach (var systemModel in systems)
      {
         RecusiveRemoveElementRelations(systemModel,systemModel.SubElements.ToArray());
      }

      if (parent == null || systems.Length == 0)
      {
      }
    }

    public GenericCommand CreateMetaElement { get; set; }

    /// <summary>
    /// Recursive. The top call passes no parent DTO and walks the flat systems array, and each
    /// recursion walks one DTO's Elements, passing systems through unchanged. Example: A with
    /// Elements [B] gives a model A whose SubElements hold B, with B.Parent set to A. Every level
    /// is sorted with MixedNumbersAndStringsComparer.
    /// </summary>
    public static ObservableCollection<SysElementModel> BuildSystemModels(SystemDto[] systems, SystemDto parent = null,
      SysElementModel parentModel = null)
    {
      var result = new List<SysElementModel>();
      foreach (var elementDto in parent == null ? systems : parent.Elements)
      {
        
        var midel = new SysElementModel(parentModel)
          {ProductID = elementDto.Code, Id = elementDto.Id, ProductName = elementDto.Title};
        midel.SubElements = BuildSystemModels(systems, elementDto, midel);
        result.Add(midel);
      }
      
      result.Sort(new MixedNumbersAndStringsComparer());
      return new ObservableCollection<SysElementModel>(result);
    }

    /// <summary>
    /// Runs one query for all ids, asking for product id and name. The returned projection is lazy,
    /// so each enumeration creates new SysElementModel objects under the given parent.
    /// </summary>
    public IEnumerable<SysElementModel> GetSystemData(ICqrsInterface api, string[] ids, string project,SysElementModel parent)
    {
      var elements = api.Query(QueryFactory.GetElementsById(project, ids,
        new[] {"IDP_Product_ID", "IDN_Product_Name"}));
      return elements.Elements
        .Select(x => new SysElementModel(parent) {ProductID = x["IDP_Product_ID"].Value,ProductName = x["IDN_Product_Name"].Value,Id = x.UniqueId});
    }

    public ObservableCollection<SysElementModel> SystemModels
    {
      get { return _systemModels; }
      set
      {
        if (Equals(value, _systemModels))
          return;
        _systemModels = value;
        OnPropertyChanged(nameof(SystemModels));
      }
    }
    public ICommand CreateSubsystem { get; set; }
    public GenericCommand MoveSystem { get; set; }
    public ICommand CopySystem { get; set; }
    public GenericCommand PasteSystem { get; set; }

    public GenericCommand EditSystem { get; set; }
    

    public GenericCommand AddElementToSystem { get; set; }

    public ICommand UpdateSystemSelected { get; set; }
    public GenericCommand RemoveFromSystem { get; set; }


    /// <summary>
    /// Depth-first and lazy: a matching node is yielded before any matches among its descendants.
    /// Empty targets yield nothing, and targets is enumerated again for each node.
    /// </summary>
    IEnumerable<SysElementModel> findElements(ObservableCollection<SysElementModel> Systems, IEnumerable<string> targets)
    {
      if (!targets.Any())
      {
        yield break;
      }
      foreach (var system in Systems)
      {
        
        if (targets.Contains(system.Id))
          yield return system;
        if (!system.SubElements.Any())
        {
          continue;
        }

        foreach (SysElementModel sys in findElements(system.SubElements, targets))
        {
          yield return sys;
        }
      }


    }

    /// <summary>
    /// Follows Parent links upward, yielding the child's own Id first and the root's last. The walk
    /// is lazy and repeats on each enumeration, for example once for every Contains call in
    /// AddElementToSystem.
    /// </summary>
    IEnumerable<string> AncestorIds(SysElementModel child)
    {
      for (var p = child; p != null; p = p.Parent)
      {
        yield return p.Id;
      }
    }
    
  }
}
