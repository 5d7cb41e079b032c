// TEMPORARY skeleton (issue 4): replaced by real code, then this file is deleted.
using System;
namespace Norreren.Services { public class ResidueDetectionForm : AntdUI.BorderlessForm { } }
namespace Norreren { public partial class Form1 { bool DeleteProcessResidue(string pid) => throw new NotImplementedException(); bool DeleteUninstallResidue(string key) => throw new NotImplementedException(); } }
