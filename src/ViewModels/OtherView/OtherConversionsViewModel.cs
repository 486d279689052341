/*
 * Root of the "other conversions" category. It pairs catalog items from the catalog service with
 * one workspace per conversion type and swaps SelectedWorkspace whenever SelectedConversion
 * changes. The default constructor registers three workspaces: PDF to image PDF, PDF to vector
 * PDF, and OFD to image. Construction throws if the catalog is empty or any catalog item has no
 * matching workspace, and it then starts on the first item. Dropped files go to the current
 * workspace, and item titles are reloaded from resources when the language changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PDFConverter.Models.OtherView;
using PDFConverter.Services.OtherView;

namespace PDFConverter.ViewModels.OtherView
{
    /// <summary>
    /// "其他" 分类工作区根 ViewModel。
    /// </summary>
    public sealed class OtherConversionsViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        private readonly IReadOnlyDictionary<OtherConversionType, IOtherConversionWorkspaceViewModel> _workspaceMap;
        private IOtherConversionWorkspaceViewModel _selectedWorkspace;

        public OtherConversionsViewModel()
            : this(
                new OtherConversionCatalogService(),
                new IOtherConversionWorkspaceViewModel[]
                {
                    new PdfToImagePdfViewModel(),
                    new PdfToVectorPdfViewModel(),
                    new OfdToImageViewModel()
                })
        {
        }

        /// <summary>
        /// This initial instance is always replaced in the constructor by the first catalog item.
        /// </summary>
        private OtherConversionItemModel _selectedConversion = new OtherConversionItemModel();
        internal OtherConversionsViewModel(
            IOtherConversionCatalogService catalogService,
            IEnumerable<IOtherConversionWorkspaceViewModel> workspaces)
        {
            ConversionItems = catalogService.GetConversionItems();
            if (ConversionItems.Count == 0)
            {
                throw new InvalidOperationException("其他分类目录不能为空。");
            }

            // ToDictionary throws if two workspaces report the same Type. Workspaces without a
            // catalog item are allowed and simply never selected.
            _workspaceMap = workspaces.ToDictionary(workspace => workspace.Type);
            if (ConversionItems.Any(item => !_workspaceMap.ContainsKey(item.Type)))
            {
                throw new InvalidOperationException("其他分类目录存在未注册的右侧工作区。");
            }

            _selectedConversion = ConversionItems.First();
            _selectedWorkspace = _workspaceMap[_selectedConversion.Type];

            Helper.SettingService.Instance.LanguageChangedHandler += OnLanguageChanged;
        }

        public IReadOnlyList<OtherConversionItemModel> ConversionItems { get; }

        public OtherConversionItemModel SelectedConversion
        {
            get => _selectedConversion;
            set
            {
                // Null is ignored, so a list that clears its selection keeps the previous
                // conversion and workspace.
                if (value == null)
                {
                    return;
                }

                if (SetProperty(ref _selectedConversion, value))
                {
                    // The lookup cannot fail for catalog items, since the constructor verified
                    // that each one has a workspace; an item from elsewhere with an unregistered
                    // type would throw.
                    SelectedWorkspace = _workspaceMap[value.Type];
                }
            }
        }

        public IOtherConversionWorkspaceViewModel SelectedWorkspace
        {
            get => _selectedWorkspace;
            private set => SetProperty(ref _selectedWorkspace, value);
        }

        public void AddDroppedFiles(IEnumerable<string> paths)
        {
            // Only the visible workspace receives the files, and it ignores them while a
            // conversion is running.
            SelectedWorkspace.AddDroppedFiles(paths);
        }

        private void OnLanguageChanged(string cultureName)
        {
            foreach (var item in ConversionItems)
            {
                // Titles are re-read through each item's resource key, so the list shows the new
                // language without being rebuilt.
                item.Title = Helper.LanguageHelper.GetValue(item.TitleResourceKey);
            }
        }
    }
}
