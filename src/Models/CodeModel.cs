namespace CyteDex.Desktop.Models
{
    public class CodeModel
    {
        public int Id { get; init; }
        public string Name { get; init; } = "";
        public bool IsActive { get; set; }
        public bool IsLoading { get; set; }
    }
}
