namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// Values of a form's Editable attribute (VMForm.FormEditable).
    /// </summary>
    public static class FormEditAccess
    {
        public const int None = 0;

        public const int EditAndUpload = 1;

        public const int UploadOnly = 2;
    }
}
