/*
 * Adds MotionBuilder releases 2018 to 2027 to the base release cleaner. For each year it takes the
 * base residue set and appends three more targets.
 */
namespace Norreren
{
    /// <summary>
    /// MotionBuilder 清理器
    /// </summary>
    public class MotionBuilderCleaner : ReleaseCleaner
    {
        private static readonly int[] _supportedVersions =
        {
            2018, 2019, 2020, 2021, 2022, 2023, 2024, 2025, 2026, 2027
        };

        public MotionBuilderCleaner() : base("MotionBuilder", _supportedVersions) { }

        /// <summary>
        /// MotionBuilder 还在 SOFTWARE\Autodesk\MotionBuilder\年份 的 InstallPath 记安装目录，另有
        /// MotionBuilder年份 键（MayaCleaner 2016 一并删除），用户配置在“文档\MB\年份”。
        /// </summary>
        private protected override ReleaseResidues Residues(int year)
        {
            ReleaseResidues residues = base.Residues(year);
            // Pairs a registry key with the value name InstallPath; for year 2020 the key ends in
            // MotionBuilder\2020.
            residues.InstallDirs.Add(($@"SOFTWARE\Autodesk\MotionBuilder\{year}", "InstallPath"));
            residues.MachineKeys.Add($@"SOFTWARE\Autodesk\MotionBuilder{year}");
            residues.UserDirs.Add(("Personal", $@"MB\{year}"));
            return residues;
        }
    }
}
