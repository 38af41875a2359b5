namespace RouterGuard.Model.Messages
{
    /// <summary>
    /// Die Message um eine Telefonnummer wieder zu entblockieren.
    /// </summary>
    public class UnblockNumber
    {
        #region Class Properties 

        /// <summary>
        /// Die ID welche der MessageHub vergibt.
        /// </summary>
        public string ID { get; }

        #endregion

        #region Constructor 
        /// <summary>
        /// Initialisiert eine Instanz der <see cref="UnblockNumber"/> Klasse.
        /// </summary>
        /// <param name="id">Die ID welche vom MessageHub gesetzt wurde.</param>
        public UnblockNumber(string id)
        {
            // The ID is stored unchecked, so null or empty values pass through as given; it is set
            // only here, so a message never changes its target entry.
            ID = id;
        }

        #endregion
    }
}
