namespace HIPAAEnrollmentMaster.Code
{
    /// <summary>
    /// Field numbers of the member record that are addressed by name.
    /// </summary>
    public enum EnrollmentDetail
    {
        /// <summary>
        /// The image of the member's form: value 1 the folder, value 2 the file name.
        /// </summary>
        IMAGE = 13
    }

    /// <summary>
    /// Value numbers inside the image field.
    /// </summary>
    public enum GenericImageElements
    {
        PATH = 1,
        NAME = 2
    }
}
