/*
 * Holds four observable strings, avatorAsk, askContent, avatorAnswer and answerContent, for one
 * ask and its answer; the toolkit generates a change-notifying property from each field.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace PDFConverter.Models
{
    public partial class CommentModel:ObservableObject
    {
        [ObservableProperty]
        private string avatorAsk;
        [ObservableProperty]
        private string askContent;
        [ObservableProperty]
        private string avatorAnswer;
        [ObservableProperty]
        private string answerContent;


    }

}
