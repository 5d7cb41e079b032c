/*
 * Adds Mudbox releases 2018 to 2027 to the base release cleaner; each year keeps the base residue
 * set and adds one per-user folder.
 */
namespace Norreren
{
    /// <summary>
    /// Mudbox 清理器
    /// </summary>
    public class MudboxCleaner : ReleaseCleaner
    {
        private static readonly int[] _supportedVersions =
        {
            2018, 2019, 2020, 2021, 2022, 2023, 2024, 2025, 2026, 2027
        };

        public MudboxCleaner() : base("Mudbox", _supportedVersions) { }

        /// <summary>
        /// Mudbox 的用户配置在“文档\Mudbox\年份”。
        /// </summary>
        private protected override ReleaseResidues Residues(int year)
        {
            ReleaseResidues residues = base.Residues(year);
            // For year 2024 the folder is Mudbox\2024 under the Personal folder.
            residues.UserDirs.Add(("Personal", $@"Mudbox\{year}"));
            return residues;
        }
    }
}
