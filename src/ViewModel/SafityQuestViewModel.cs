/*
 * Backs a feedback dialog: it lists reasons the user can toggle, checks the entered mail address,
 * and posts the chosen reasons with the operation type and free text through HttpCline.
 * GetListBoxSource builds the reason list once in the constructor and again, after clearing,
 * whenever EventActionType is set, so the first two entries name the operation. The view toggles
 * entries through ChangeItemBground, and TransCommand runs CommitAction, which validates, sends,
 * and then either closes through CloseAction or shows a failure prompt.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using PDFConverter.Services;
using PDFConverter.Tool;
using PDFConverter.Views.ToolView;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Data;

namespace PDFConverter.ViewModel
{
    public class SafityQuestViewModel : ObservableObject, IDialogResultable<Boolean>
    {

        private ObservableCollection<LimitDataModel> itemData = new ObservableCollection<LimitDataModel>();
        private ICollectionView toastViewData;
        private string eventActionType;
        private string contents;
        private string mails;

        public RelayCommand CloseCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }
        public AsyncRelayCommand TransCommand { get; set; }

        public ICollectionView ToastViewData
        {
            get
            {
                if (toastViewData == null)
                {
                    // Created on first access and then reused; it wraps itemData, so rebuilding
                    // that collection updates the same view.
                    toastViewData = CollectionViewSource.GetDefaultView(itemData);
                }
                return toastViewData;
            }
        }
        public string EventActionType
        {
            get => eventActionType;
            set
            {
                this.eventActionType = value;
                OnPropertyChanged("EventActionType");
                // Setting the type rebuilds the reasons from scratch, so earlier selections are
                // lost.
                this.itemData.Clear();
                this.GetListBoxSource();
            }
        }
        public string Contents
        {
            get => contents;
            set
            {
                this.contents = value;
                OnPropertyChanged("Contents");
            }
        }
        public string Mails
        {
            get => mails;
            set
            {
                this.mails = value;
                OnPropertyChanged("Mails");
            }
        }

        public SafityQuestViewModel()
        {
            // EventActionType is still null here, so the generic 转换 reasons are shown until a type
            // is set.
            GetListBoxSource();
            CloseCommand = new RelayCommand(OnClose);
            TransCommand = new AsyncRelayCommand(CommitAction);
        }

        public void OnClose()
        {
            CloseAction?.Invoke();
        }
        public async Task CommitAction()
        {
            string tempEventAction = "";
            // Joins the names of selected items with #, so 加密失败 and 乱码 become 加密失败#乱码.
            foreach (var item in this.itemData)
            {
                if (item.IsSeleItem)
                {
                    if (string.IsNullOrEmpty(tempEventAction))
                    {
                        tempEventAction += item.Name.ToString();
                    }
                    else
                    {
                        tempEventAction = tempEventAction + "#" + item.Name.ToString();
                    }
                }
            }
            // Checks run in order, and the first one that fails shows its prompt and returns
            // without sending.
            if (string.IsNullOrEmpty(tempEventAction))
            {
                CommonMessageBox.Show("请选择问题原因", CommonMessageBoxIcon.Prompt);
                return;
            }
            if (string.IsNullOrEmpty(this.Mails))
            {
                CommonMessageBox.Show("请输入邮箱", CommonMessageBoxIcon.Prompt);
                return;
            }
            if (!IsEmail(this.Mails))
            {
                CommonMessageBox.Show("请输入正确的邮箱", CommonMessageBoxIcon.Prompt);
                return;
            }

            // The message is # + type + # + reasons + # + Contents, for example
            // #PDFEncrypt#加密失败#乱码#text; a null Contents adds nothing after the last #.
            var isOK = await HttpCline.UserFeedBackPostMsg("#" + this.EventActionType + "#" + tempEventAction + "#" + this.Contents, this.Mails);

            if (isOK)
            {
                CommonMessageBox.Show("提交成功", CommonMessageBoxIcon.Prompt);
                CloseAction?.Invoke();
            }
            else
                CommonMessageBox.Show("提交失败，请稍后重试", CommonMessageBoxIcon.Prompt);
        }

        public void ChangeItemBground(int seleIndex)
        {
            try
            {
                // Toggles IsSeleItem, then inserts the same item at its index and removes the old
                // entry now at index + 1, so the collection raises change notifications and the
                // view redraws the item; an out-of-range index throws and is swallowed.
                LimitDataModel model = this.itemData[seleIndex];
                model.IsSeleItem = !model.IsSeleItem;
                this.itemData.Insert(seleIndex, model);
                this.itemData.RemoveAt(seleIndex + 1);
            }
            catch (Exception)
            {
            }
        }

        public static bool IsEmail(string inputData)
        {
            Regex RegexEmail = new Regex(@"^[\w-]+@[\w-]+\.(com|net|org|edu|mil|tv|biz|info)$");
            Match m = RegexEmail.Match(inputData);
            return m.Success;
        }
        public void GetListBoxSource()
        {
            string TypeConvert = "转换";
            // Null or unlisted types keep 转换; the four listed types swap in their own word.
            if ("PDFEncrypt".Equals(this.EventActionType))
            {
                TypeConvert = "加密";
            }
            else if ("PDFDecrypt".Equals(this.EventActionType))
            {
                TypeConvert = "解密";
            }
            else if ("PDFAddWatermark".Equals(this.EventActionType))
            {
                TypeConvert = "水印";
            }
            else if ("PdfImageExtraction".Equals(this.EventActionType))
            {
                TypeConvert = "提取";
            }
            // The first two reasons carry the operation word, so PDFEncrypt gives 加密失败 and
            // 加密结果不满意; the last two are fixed.
            itemData.Add(new LimitDataModel() { Name = TypeConvert + "失败", IsSeleItem = false });
            itemData.Add(new LimitDataModel() { Name = TypeConvert + "结果不满意", IsSeleItem = false });
            itemData.Add(new LimitDataModel() { Name = "速度慢", IsSeleItem = false });
            itemData.Add(new LimitDataModel() { Name = "乱码", IsSeleItem = false });
        }
        public Boolean Result { 
            get; 
            set; 
        }
        public Action CloseAction { 
            get; 
            set; 
        }
    }
}
