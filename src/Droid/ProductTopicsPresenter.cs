/*
 * Presents a product's topics in a recycler view and starts quizzes or opens subtopics from them.
 * ShowTopics stores the data and keeps only subtopics that have content, and Attach finds the
 * views; each then runs PopulateView, which draws only once both have happened and shows a spinner
 * until the topics are known, so the two calls may come in either order. Tapping a topic with
 * children opens a subtopics fragment, otherwise a quiz, asking first whether to resume an
 * unfinished one. Swiping a topic flips its learnt state at once, saves it in the background and
 * then tells listeners the percentage changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Support.V7.Widget;
using Dalvinia.Analytics;
using Dalvinia.Data;

namespace Dalvinia.Droid
{
  public class ProductTopicsPresenter : ProductPagePresenterBase
  {
    /// <summary>
    /// Read again after the awaited calls in OnDeleteTopic, so views are not touched after a
    /// detach.
    /// </summary>
    private volatile bool mAttached = false;
    private string mHintText;
    private string mUpdateMessage;
    private FragmentBase mFragment;
    private NavigationData mData;
    private Product mProduct;
    private Category mTopic;
    private List<Category> mSubtopics;
    private RecyclerView mRecyclerView;
    private View mProgressBar;
    private ProductTopicsAdapter mAdapter;
    private Category mSelectedSubtopic;

    public delegate void PercentageLearntDelegate();
    public PercentageLearntDelegate PercentageLearntChanged { get; set; }

    public ProductTopicsPresenter(FragmentBase fragment)
    {
      mFragment = fragment;
    }

    public void ShowTopics(NavigationData data, Product product, Category topic, IReadOnlyCollection<Category> subtopics)
    {
      mData = data;
      mProduct = product;
      mTopic = topic;
      // A subtopic is dropped only when both counts sum to zero; counts 0 and 3 keep it, 0 and 0
      // do not.
      var filtered = subtopics.Where(subtopic => subtopic.FullContentCount + subtopic.ContentCount > 0);
      mSubtopics = new List<Category>(filtered);
      // Clearing the adapter makes PopulateView build a new one for the new list instead of
      // refreshing the old one.
      mAdapter = null;

      PopulateView();
    }

    public override void Attach(View rootView)
    {
      mAttached = true;
      // These strings are loaded on the first attach and kept for later ones.
      if (mHintText == null) mHintText = GetString(Resource.String.quiz_topic_progress_completion);
      if (mUpdateMessage == null) mUpdateMessage = GetString(Resource.String.quiz_topic_update);

      mRecyclerView = rootView.FindViewById<RecyclerView>(Resource.Id.RecyclerView);
      mRecyclerView.SetLayoutManager(new LinearLayoutManager(mFragment.Activity));
      mRecyclerView.HasFixedSize = true;
      mProgressBar = rootView.FindViewById(Resource.Id.ProgressBar);

      PopulateView();
    }

    public override void Detach()
    {
      mAttached = false;
    }

    private bool IsRootCategory
    {
      get { return mTopic == null; }
    }

    private void PopulateView()
    {
      if (!mAttached) return;

      if (mSubtopics == null)
      {
        ShowProgressBar();
      }
      else
      {
        HideProgressBar();
        if (mAdapter == null)
        {
          mAdapter = new ProductTopicsAdapter(mFragment.Activity, mProduct, mSubtopics);
          mAdapter.ShowUndo = false;
          mAdapter.SwipeDirection = SwipeDirection.RIGHT;
          mAdapter.ClickItem = OnTopicClicked;
          mAdapter.StartRandomQuizClick = OnStartRandomQuizClick;
          mAdapter.DeleteItem = OnDeleteTopic;
        }
        else
        {
          mAdapter.Refresh();
        }
        // The adapter is set even after a refresh, because a view found by a later Attach has no
        // adapter yet.
        mRecyclerView.SetAdapter(mAdapter);
      }
    }

    private void OnStartRandomQuizClick()
    {
      // mTopic is null at the root, so a random quiz there goes through the product's question
      // check in TryToStartQuiz.
      mSelectedSubtopic = mTopic;
      TryToStartQuiz();
    }

    private void OnTopicClicked(TopicItem item)
    {
      mSelectedSubtopic = item.Category;
      if (mSelectedSubtopic.HasChildren) {
        ShowSubtopics();
      } else {
        TryToStartQuiz();
      }
    }

    /// <summary>
    /// Nothing awaits this async void method, so failures from marking are caught here and only
    /// logged.
    /// </summary>
    private async void OnDeleteTopic(TopicItem item)
    {
      bool wasLearnt = item.IsLearnt;
      item.IsUpdating = true;
      // The new state is shown before saving and stays as set whether the save succeeds or fails;
      // only the updating flag is cleared afterwards.
      mAdapter.SetTopicLearnt(item, !wasLearnt);

      try
      {
        if (wasLearnt)
        {
          await Dalvinia.MarkCategoryAsUnlearned(item.Category);
          OnTopicLearntUpdated(item);
        }
        else
        {
          await Dalvinia.MarkCategoryAsLearned(item.Category);
          OnTopicLearntUpdated(item);
        }
      }
      catch (Exception e)
      {
        Debugger.E("Marking the topic failed. ", e);
        OnTopicLearntUpdated(item);
      }
    }

    private void OnTopicLearntUpdated(TopicItem topic)
    {
      // After a detach the updating flag stays set and the adapter is not told of the change.
      if (!mAttached) return;

      UpdatePercentageLearnt();
      topic.IsUpdating = false;
      mAdapter.NotifyDataSetChanged();
    }

    private void UpdatePercentageLearnt()
    {
      if (PercentageLearntChanged != null)
      {
        PercentageLearntChanged();
      }
    }

    private void TryToStartQuiz()
    {
      if (mSelectedSubtopic != null)
      {
        // Only ContentCount is checked here, while the filter in ShowTopics also counted
        // FullContentCount.
        if (mSelectedSubtopic.ContentCount == 0)
        {
          ShowEmptyQuizError();
          return;
        }
      }
      else
      {
        if (mProduct.Questions == null || mProduct.Questions.Count == 0)
        {
          ShowEmptyQuizError();
          return;
        }
      }

      // The product is written into the shared navigation data before either quiz path reads it.
      mData.Product = mProduct;
      if (!Quiz.HasUnfinishedQuizForProduct(mProduct))
      {
        StartQuiz();
      }
      else
      {
        // Resume and start both use the selected subtopic and differ only in the flag passed to
        // ShowQuiz.
        AlertHelper.ShowWithBothButtons(mFragment.Activity, Resource.String.explore_topic_related_quiz_title,
                                        Resource.String.explore_topic_related_quiz_message,
                                        Resource.String.explore_topic_related_quiz_resume, ResumeQuiz,
                                        Resource.String.explore_topic_related_quiz_start_new, StartQuiz);
      }
    }

    private void StartQuiz()
    {
      QuizFragment questionFragment = new QuizFragment();
      questionFragment.ShowQuiz(mData, mSelectedSubtopic, false);
      (mFragment.Activity as MainActivity).ShowFragment(questionFragment, false);
    }

    private void ResumeQuiz()
    {
      QuizFragment questionFragment = new QuizFragment();
      questionFragment.ShowQuiz(mData, mSelectedSubtopic, true);
      (mFragment.Activity as MainActivity).ShowFragment(questionFragment, false);
    }

    private void ShowSubtopics()
    {
      ProductSubtopicsFragment subtopicsFragment = new ProductSubtopicsFragment();
      // The new fragment takes the chosen subtopic as its topic and that subtopic's children as
      // its list.
      subtopicsFragment.ShowTopics(mData, mProduct, mSelectedSubtopic, mSelectedSubtopic.Children);
      (mFragment.Activity as MainActivity).ShowFragment(subtopicsFragment, false);
    }

    private string GetString(int res)
    {
      return mFragment.GetString(res);
    }

    private void ShowProgressBar()
    {
      // Nothing is changed while detached.
      if (mAttached) {
        mProgressBar.Visibility = ViewStates.Visible;
      }
    }

    private void HideProgressBar()
    {
      if (mAttached) {
        mProgressBar.Visibility = ViewStates.Gone;
      }
    }

    private void ShowEmptyQuizError()
    {
      AlertHelper.ShowWithOkButton(mFragment.Activity, Resource.String.explore_topic_topic_no_questions_title,
                                   Resource.String.explore_topic_topic_no_questions_message,
                                   Android.Resource.String.Ok, null);
    }
  }
}
