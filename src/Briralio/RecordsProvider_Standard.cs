namespace Briralio {
    /// <summary> The standard for recording actor metrics & statistics. </summary>
    // PLease refer to Briralio.RecordsProvider.cs for doxy-comments.
    public class RecordsProvider_Standard : RecordsProvider {

        /// <summary>
        /// Adds nothing; all behavior comes from the base class.
        /// </summary>
        public RecordsProvider_Standard() : base() {
            // no additional setup needed i think.
        }
    }
}
