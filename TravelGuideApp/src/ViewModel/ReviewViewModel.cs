/*
 * Exposes localized title, text and two action labels for a response dialog; each property looks
 * its string up in VResources on every read.
 */
using GuidedToursApp.Data;

namespace TravelGuideApp.ViewModel
{
    public class ReviewViewModel
    {
		public string LabelReviewTitle { get { return VResources.Get("dialog_response_title"); } }
		public string LabelReviewText { get { return VResources.Get("dialog_response_text"); } }
		public string LabelReviewAction1 { get { return VResources.Get("dialog_response_action_1"); } }
		public string LabelReviewAction2 { get { return VResources.Get("dialog_response_action_2"); } }

		public ReviewViewModel()
		{
		}
	}
}
