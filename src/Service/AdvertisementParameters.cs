namespace Dalvinia.Service
{
    /// <summary>
    /// What an advert is chosen by; each is sent as a query parameter.
    /// </summary>
    public class AdvertisementParameters
    {
        public string QualificationId { get; set; }

        public string SubjectId { get; set; }

        public string ProductId { get; set; }

        public string ExaminerId { get; set; }

        public float Score { get; set; }
    }
}
