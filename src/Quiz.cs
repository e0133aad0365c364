using System;
using System.Collections.Generic;
using System.Linq;
using Dalvinia.Data;
using Dalvinia.Data.Access;
using Dalvinia.Service;

namespace Dalvinia
{
    /// <summary>
    /// One quiz over a product or one of its topics. Its state lives in the store from Start on: a
    /// UserQuiz holding one QuestionAttempt per question and a QuizAttempt counting the questions
    /// dealt with, so an unfinished quiz can be resumed after leaving the screen or a restart. An
    /// unfinished UserQuiz carries the product's id but is not yet linked to it; Finish links it,
    /// which puts it in the product's Quizzes.
    /// </summary>
    public class Quiz
    {
        public enum PerformanceType
        {
            Below,
            Equal,
            Above
        }

        private Category _category;
        private int _numberOfQuestions;

        private UserQuiz _userQuiz;
        private QuizAttempt _quizAttempt;
        /// <summary>
        /// Kept in ObjectID order: the ids are random GUIDs, so this order is a shuffle that the
        /// store gives back unchanged after a restart.
        /// </summary>
        private List<QuestionAttempt> _attempts = new List<QuestionAttempt>();

        private int _currentIndex;
        private bool _finished;
        /// <summary>
        /// Set while the current question waits for an answer; only that time counts as taken.
        /// </summary>
        private DateTime? _askedSince;

        public Quiz(Qualification qualification, Subject subject, Product product, Category category, int numberOfQuestions)
        {
            QuestionPack = product;
            _category = category;
            _numberOfQuestions = numberOfQuestions;
        }

        private Quiz(UserQuiz userQuiz, Product product)
        {
            _userQuiz = userQuiz;
            _quizAttempt = userQuiz.QuizAttempts.SomeObject;
            _attempts = new List<QuestionAttempt>(userQuiz.QuestionAttempts);
            _attempts.Sort(ByObjectID);
            QuestionPack = product;

            // Resumes at the last question dealt with; the presenter then moves past it.
            int done = _quizAttempt.Questions;
            _currentIndex = Math.Max(done - 1, 0);
            HasAnsweredCurrentQuestion = done > 0;
        }

        private static int ByObjectID(QuestionAttempt left, QuestionAttempt right)
        {
            return string.CompareOrdinal(left.ObjectID, right.ObjectID);
        }

        #region Unfinished quizzes

        public static bool HasUnfinishedQuizForProduct(Product product)
        {
            return UnfinishedUserQuizzes(product).Any();
        }

        public static Quiz UnfinishedQuizForProduct(Product product)
        {
            UserQuiz userQuiz = UnfinishedUserQuizzes(product).FirstOrDefault();
            return userQuiz != null ? new Quiz(userQuiz, product) : null;
        }

        public static void DiscardQuizForProduct(Product product)
        {
            Discard(UnfinishedUserQuizzes(product));
        }

        public static void ClearAllQuizzes()
        {
            Discard(ManagedObjectContext.DefaultContext.FetchAll<UserQuiz>().Where(q => q.QuestionPack == null));
        }

        private static IEnumerable<UserQuiz> UnfinishedUserQuizzes(Product product)
        {
            var request = new FetchRequest<UserQuiz>(ManagedObjectContext.DefaultContext)
            {
                Predicate = Predicate<UserQuiz, object>.Equal(UserQuiz.Attributes.QuestionPackId, product.Id)
            };
            return ManagedObjectContext.DefaultContext.ExecuteRequest(request).Where(q => q.QuestionPack == null).ToList();
        }

        private static void Discard(IEnumerable<UserQuiz> quizzes)
        {
            foreach (UserQuiz quiz in quizzes.ToList())
            {
                quiz.Delete();
            }
            ManagedObjectContext.DefaultContext.Save();
        }

        #endregion

        #region Progress

        public Product QuestionPack { get; private set; }

        public Question CurrentQuestion
        {
            get { return _currentIndex < _attempts.Count ? _attempts[_currentIndex].Question : null; }
        }

        public int CurrentQuestionIndex
        {
            get { return _currentIndex; }
        }

        public bool HasAnsweredCurrentQuestion { get; private set; }

        public bool IsLastQuestion
        {
            get { return _currentIndex >= _attempts.Count - 1; }
        }

        /// <summary>
        /// Picks up to the number asked for at random from the category and its subtopics, or from
        /// the whole product when there is no category, and stores the new quiz.
        /// </summary>
        public void Start()
        {
            List<Question> questions = new List<Question>();
            if (_category != null)
                AddQuestions(_category, questions);
            else
                questions.AddRange(QuestionPack.Questions);
            questions.Random();

            ManagedObjectContext context = ManagedObjectContext.DefaultContext;
            _userQuiz = new UserQuiz(context)
            {
                Title = _category != null ? _category.Title : QuestionPack.Title,
                Category = _category
            };
            _userQuiz.SetValue(UserQuiz.Attributes.QuestionPackId, QuestionPack.Id);
            _quizAttempt = new QuizAttempt(context) { Quiz = _userQuiz };

            foreach (Question question in questions.Take(_numberOfQuestions))
            {
                _attempts.Add(new QuestionAttempt(context) { Question = question, Quiz = _userQuiz });
            }
            _attempts.Sort(ByObjectID);
            _userQuiz.TotalQuestions = _attempts.Count;

            context.Save();
            StartClock();
        }

        private static void AddQuestions(Category category, List<Question> questions)
        {
            foreach (Question question in category.Questions)
            {
                questions.AddIfNotIn(question);
            }
            foreach (Category child in category.Children)
            {
                AddQuestions(child, questions);
            }
        }

        public void Resume()
        {
            StartClock();
        }

        /// <summary>
        /// Stops the clock and stores the time; a finished quiz is left alone.
        /// </summary>
        public void Pause()
        {
            if (_finished) return;

            StopClock();
            ManagedObjectContext.DefaultContext.Save();
        }

        public void AnswerCurrentQuestion(Answer answer)
        {
            Deal(answer);
        }

        /// <summary>
        /// Used for a skip and for a time-out: the question counts as dealt with, without an answer.
        /// </summary>
        public void SkipCurrentQuestion()
        {
            Deal(null);
        }

        private void Deal(Answer answer)
        {
            StopClock();
            _attempts[_currentIndex].SelectedAnswer = answer;
            HasAnsweredCurrentQuestion = true;

            _quizAttempt.Questions = _currentIndex + 1;
            _quizAttempt.Result = QuestionsAnsweredCorrectly;
            _userQuiz.Result = QuestionsAnsweredCorrectly;
            _userQuiz.QuestionsSkipped = QuestionsSkipped;
            ManagedObjectContext.DefaultContext.Save();
        }

        /// <summary>
        /// Moves to the next question; false when there is none left.
        /// </summary>
        public bool NextQuestion()
        {
            if (_currentIndex + 1 >= _attempts.Count) return false;

            _currentIndex++;
            HasAnsweredCurrentQuestion = false;
            StartClock();
            return true;
        }

        private void StartClock()
        {
            if (!HasAnsweredCurrentQuestion && CurrentQuestion != null)
            {
                _askedSince = DateTime.UtcNow;
            }
        }

        private void StopClock()
        {
            if (_askedSince.HasValue)
            {
                QuestionAttempt attempt = _attempts[_currentIndex];
                attempt.TimeTaken += (DateTime.UtcNow - _askedSince.Value).TotalSeconds;
                _askedSince = null;
            }
        }

        /// <summary>
        /// Links the quiz to its product (history, progress report and rating), measures it against
        /// the earlier quizzes, updates the question scores and sends the quiz to the server.
        /// </summary>
        public void Finish()
        {
            StopClock();
            _finished = true;

            List<UserQuiz> earlier = new List<UserQuiz>(QuestionPack.Quizzes);
            if (earlier.Count > 0)
            {
                float usual = earlier.Average(q => q.QuizRating);
                int difference = (int)Math.Round((Score - usual) * 100);
                Performance = difference > 0 ? PerformanceType.Above : difference < 0 ? PerformanceType.Below : PerformanceType.Equal;
                PerformancePercentage = Math.Abs(difference);
            }

            _userQuiz.CreatedAt = DateTime.Now;
            _userQuiz.QuestionPack = QuestionPack;

            if (QuestionPack.Rating == null)
            {
                QuestionPack.Rating = new Rating();
            }
            QuestionPack.Rating.OverallRating += _userQuiz.QuizRating;
            QuestionPack.Rating.TotalQuizzes++;

            ManagedObjectContext.DefaultContext.Save();

            Dictionary<Question, Answer> questionsAndAnswers = new Dictionary<Question, Answer>();
            foreach (QuestionAttempt attempt in _attempts)
            {
                Answer answer = attempt.SelectedAnswer;
                questionsAndAnswers[attempt.Question] = answer;

                if (answer != null && answer.Correct)
                    Dalvinia.IncrementQuestionScore(attempt.Question);
                else
                    Dalvinia.ResetQuestionScore(attempt.Question);
            }

            DalviniaService.CreateQuizWithQuestions(QuestionPack.Id, _userQuiz.Title, questionsAndAnswers, QuestionsAnsweredCorrectly);
        }

        #endregion

        #region Results

        /// <summary>
        /// The questions answered or skipped so far.
        /// </summary>
        private IEnumerable<QuestionAttempt> DealtWith
        {
            get { return _attempts.Take(_quizAttempt != null ? _quizAttempt.Questions : 0); }
        }

        public int TotalQuestions
        {
            get { return _attempts.Count; }
        }

        public int QuestionsAnsweredCorrectly
        {
            get { return DealtWith.Count(a => a.SelectedAnswer != null && a.SelectedAnswer.Correct); }
        }

        private int QuestionsSkipped
        {
            get { return DealtWith.Count(a => a.SelectedAnswer == null); }
        }

        /// <summary>
        /// Correct answers over all questions, 0 to 1.
        /// </summary>
        public float Score
        {
            get { return TotalQuestions > 0 ? (float)QuestionsAnsweredCorrectly / TotalQuestions : 0.0f; }
        }

        public float SkipRate
        {
            get { return TotalQuestions > 0 ? (float)QuestionsSkipped / TotalQuestions : 0.0f; }
        }

        /// <summary>
        /// Time spent while questions waited for an answer; reviews and pauses do not count.
        /// </summary>
        public TimeSpan TimeTaken
        {
            get
            {
                double seconds = _attempts.Sum(a => a.TimeTaken);
                if (_askedSince.HasValue)
                    seconds += (DateTime.UtcNow - _askedSince.Value).TotalSeconds;
                return TimeSpan.FromSeconds(seconds);
            }
        }

        /// <summary>
        /// Every question not answered correctly with the answer given; a skipped question has an
        /// empty list.
        /// </summary>
        public Dictionary<Question, List<Answer>> IncorrectAnswers
        {
            get
            {
                Dictionary<Question, List<Answer>> incorrect = new Dictionary<Question, List<Answer>>();
                foreach (QuestionAttempt attempt in DealtWith)
                {
                    Answer answer = attempt.SelectedAnswer;
                    if (answer == null)
                        incorrect[attempt.Question] = new List<Answer>();
                    else if (!answer.Correct)
                        incorrect[attempt.Question] = new List<Answer> { answer };
                }
                return incorrect;
            }
        }

        /// <summary>
        /// Against the mean score of the product's earlier quizzes, set by Finish; Equal when there
        /// were none.
        /// </summary>
        public PerformanceType Performance { get; private set; } = PerformanceType.Equal;

        /// <summary>
        /// The distance from that mean in whole percentage points.
        /// </summary>
        public int PerformancePercentage { get; private set; }

        #endregion
    }
}
