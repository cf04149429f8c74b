namespace AgentOutlookAddIn.UsageOperations
{
    /// <summary>
    /// I am the AlwaysValidator.
    /// </summary>
    public class AlwaysValidator : IFormValidator
    {
        /// <summary>
        /// Initializes a new instance of the AlwaysValidator class.
        /// </summary>
        public AlwaysValidator()
        {
        }

        /// <summary>
        ///  Execute the validation method
        /// </summary>
        /// <param name="mail">The email.</param>
        /// <param name="forceValidationWhenSetToNo">if true ignore the setting and validate it force</param>
        /// <returns>true if operation validated successfully.</returns>
        public bool Execute(ComAccessors.MailItemAccessor mail, bool forceValidationWhenSetToNo)
        {
            return true;
        }

        /// <summary>
        ///  Reset the selection of all previously saved files.
        /// </summary>
        /// <param name="mail">The email.</param>
        public void Reset(ComAccessors.MailItemAccessor mail)
        {
        }
    }
}
