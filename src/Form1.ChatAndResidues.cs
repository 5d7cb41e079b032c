/*
 * Implements three features of the main form: cleaning the scanned disk items, a customer-service
 * chat with an AI service, and deleting detected residues. Disk cleanup and chat requests run on
 * background threads. They report back to the UI thread through Invoke and guard against the form
 * being closed meanwhile. The chat keeps _chatHistory in step with the rich text box, where a
 * temporary "thinking" entry is later cut off by RemoveLastMessage. Residue deletion reads
 * _currentResidues and shows them in a modal checked list. Each checked item's DeleteAction string
 * is sent to one of the Delete*Residue helpers, and items reported deleted are removed from that
 * list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Microsoft.Win32;
using static Norreren.Runtime;
using System.IO.Compression;
using Timer = System.Windows.Forms.Timer;

namespace Norreren
{
    public partial class Form1 : AntdUI.BorderlessForm
    {
        // ========== 磁盘清理功能 ==========
        private void btnStartCleanup_Click(object sender, EventArgs e)
        {
            // If the permission check for this function fails, the handler returns before reading
            // the selection or changing any control.
            if (!CheckFunctionPermission("磁盘清理")) return;

            // ToList gives a separate list of the selected items, taken on the UI thread. The
            // cleanup thread and the final removal loop both work on this list, so unticking an
            // item afterwards does not change what is cleaned.
            var selectedItems = _cleanupItems.Where(i => i.IsSelected).ToList();
            // With nothing selected, a warning is shown and no thread is started.
            if (selectedItems.Count == 0)
            {
                MessageBox.Show("请至少选择一项进行清理！", "提示",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The total only feeds the confirmation text. For example, three items of 1, 2 and 3
            // MB give 6 MB, formatted by FormatBytes.
            long totalSize = selectedItems.Sum(i => i.Size);
            var confirm = MessageBox.Show(
                $"即将清理 {selectedItems.Count} 项，共 {FormatBytes(totalSize)} 空间。\n\n" +
                "请仔细查看扫描列表，再确认是否删除。\n点击路径，可以打开文件位置！\n\n清理过程可能需要一些时间，请耐心等待。\n\n是否继续清理？",
                "确认清理",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);
            if (confirm != DialogResult.Yes) return;

            // 显示待清理项的路径
            foreach (var item in selectedItems)
            {
                // Only items that have a label in _itemPathLabels get their path shown. Items
                // without one are still cleaned, and the guard avoids a KeyNotFoundException on
                // the indexer.
                if (_itemPathLabels.ContainsKey(item))
                {
                    Label pathLabel = _itemPathLabels[item];
                    pathLabel.Text = item.Path;
                    pathLabel.Visible = true;
                    pathLabel.ForeColor = Color.FromArgb(120, 120, 120);
                    pathLabel.Font = new Font("Consolas", 8F);
                }
            }

            // The scan button, select-all box and item panel are disabled before the thread
            // starts, so no new scan or second cleanup can begin while selectedItems is being
            // worked on. Both the success path and the error path below re-enable them.
            progressBarDiskCleanup.Value = 0;
            btnStartCleanup.Enabled = false;
            btnStartCleanup.Text = "清理中...";
            btnStartScan.Enabled = false;
            chkSelectAll.Enabled = false;
            panelCleanupItems.Enabled = false;

            // The worker hands the selection to DiskCleanupService together with two delegates,
            // one for overall progress and one for each item's status. Those callbacks are invoked
            // from the service during CleanSelectedItems.
            var cleanupThread = new Thread(() =>
            {
                try
                {
                    var cleanupService = new DiskCleanupService();
                    cleanupService.CleanSelectedItems(selectedItems,
                        new UpdateProgressDelegate(UpdateDiskCleanupProgress),
                        new DiskCleanupService.UpdateItemStatusDelegate(UpdateCleanupItemStatus));

                    // The form may have been closed while cleaning ran. Invoke fails on a disposed
                    // form or one without a handle, so the check runs first. The catches below
                    // cover the form closing between the check and the Invoke call.
                    if (!IsDisposed && IsHandleCreated)
                    {
                        try
                        {
                            Invoke(new MethodInvoker(() =>
                            {
                                // The form can still be disposed after the delegate is queued and
                                // before it runs, so the check is repeated on the UI thread.
                                if (IsDisposed) return;

                                btnStartCleanup.Enabled = true;
                                btnStartCleanup.Text = "开始清理";
                                btnStartScan.Enabled = true;
                                chkSelectAll.Enabled = true;
                                panelCleanupItems.Enabled = true;

                                // 移除已清理的项
                                foreach (var item in selectedItems)
                                {
                                    // Only items whose path is gone are dropped; one that could
                                    // not be removed stays listed. PopulateCleanupItems then
                                    // rebuilds the panel from what remains.
                                    if (!File.Exists(item.Path) && !Directory.Exists(item.Path))
                                        _cleanupItems.Remove(item);
                                }
                                PopulateCleanupItems();
                                // Statistics are refreshed after the panel rebuild, so they count
                                // only the items still in _cleanupItems.
                                UpdateStatistics();

                                labelDiskCleanupProgress.Text = "工作进度：清理完成";
                                // Progress is forced to 100 after the label is set, so the bar
                                // ends full even if the service's last progress callback reported
                                // less.
                                UpdateDiskCleanupProgress(100);

                                // Closing the form while this message box is being raised would
                                // throw ObjectDisposedException, which is swallowed.
                                try
                                {
                                    MessageBox.Show("清理完成！", "提示",
                                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                                catch (ObjectDisposedException)
                                {
                                }
                            }));
                        }
                        catch (ObjectDisposedException)
                        {
                        }
                        catch (InvalidOperationException)
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On the error path the controls are restored but _cleanupItems is left as it
                    // was and the panel is not rebuilt. Items already cleaned before the exception
                    // therefore stay listed until the next scan.
                    if (!IsDisposed && IsHandleCreated)
                    {
                        try
                        {
                            Invoke(new MethodInvoker(() =>
                            {
                                if (IsDisposed) return;

                                btnStartCleanup.Enabled = true;
                                btnStartCleanup.Text = "开始清理";
                                btnStartScan.Enabled = true;
                                chkSelectAll.Enabled = true;
                                panelCleanupItems.Enabled = true;

                                try
                                {
                                    MessageBox.Show("清理过程中发生错误：" + ex.Message, "错误",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                catch (ObjectDisposedException)
                                {
                                }
                            }));
                        }
                        catch (ObjectDisposedException)
                        {
                        }
                        catch (InvalidOperationException)
                        {
                        }
                    }
                }
            });
            // A background thread does not keep the process alive, so exiting the application does
            // not wait for an unfinished cleanup.
            cleanupThread.IsBackground = true;
            cleanupThread.Start();
        }

        // ========== 在线客服功能 ==========
        private void ButtonSendMessage_Click(object sender, EventArgs e)
        {
            // Sending is gated by the same permission check as the other functions. The Enter key
            // path in TextBoxCustomerInput_KeyDown calls SendCustomerMessage directly and does not
            // pass through this check.
            if (!CheckFunctionPermission("联系客服")) return;

            SendCustomerMessage();
        }

        private void TextBoxCustomerInput_KeyDown(object sender, KeyEventArgs e)
        {
            // 回车发送，Shift+回车不发送
            if (e.KeyCode == Keys.Enter && !e.Shift)
            {
                // SuppressKeyPress stops the Enter key from also reaching the text box as a line
                // break. Shift+Enter fails the condition and is passed through unchanged.
                e.SuppressKeyPress = true;
                SendCustomerMessage();
            }
        }

        /// <summary>
        /// Removes the picture boxes that AppendChatMessageWithImage puts on the customer-service
        /// tab. They are found by their "ChatImage" tag, and other controls on the tab are left
        /// alone.
        /// </summary>
        private void ClearChatImages()
        {
            if (tabPageCustomerService == null) return;

            // Invoke is synchronous, so when called from a worker thread the images are gone
            // before this call returns.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => ClearChatImages()));
                return;
            }

            try
            {
                // The loop runs from the last index down because RemoveAt shifts every later
                // control one place left. A forward loop would skip the control that follows each
                // removed one.
                for (int i = tabPageCustomerService.Controls.Count - 1; i >= 0; i--)
                {
                    Control control = tabPageCustomerService.Controls[i];
                    var pictureBox = control as PictureBox;
                    if (pictureBox == null || control.Tag == null || control.Tag.ToString() != "ChatImage")
                    {
                        continue;
                    }

                    try
                    {
                        // The bitmap is disposed and the reference cleared before the control
                        // itself, so the image memory is released on this path too.
                        if (pictureBox.Image != null)
                        {
                            pictureBox.Image.Dispose();
                            pictureBox.Image = null;
                        }
                        // RemoveAt is used only while the control is still a child of the tab, so
                        // the index refers to this control.
                        if (control.Parent == tabPageCustomerService)
                        {
                            tabPageCustomerService.Controls.RemoveAt(i);
                        }
                        control.Dispose();
                    }
                    catch
                    {
                        // 移除失败时至少释放图片并隐藏
                        try
                        {
                            if (pictureBox.Image != null)
                            {
                                pictureBox.Image.Dispose();
                                pictureBox.Image = null;
                            }
                            // If removal threw, the box is at least emptied and hidden so it no
                            // longer covers the chat text. A second failure is ignored so the loop
                            // goes on to the next control.
                            pictureBox.Visible = false;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void ButtonClearChat_Click(object sender, EventArgs e)
        {
            var result = MessageBox.Show("确定要清空聊天记录吗？", "确认",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result != DialogResult.Yes) return;

            // The history is cleared together with the visible text, so the next request passes no
            // earlier turns to the service.
            _chatHistory.Clear();
            if (richTextBoxChatMessages != null)
            {
                richTextBoxChatMessages.Clear();
                // The box is set back to a height of 254 pixels. Image placement in
                // AppendChatMessageWithImage measures from the box's Bottom.
                richTextBoxChatMessages.Height = 254;
            }
            // Chat images are removed too, since they sit over or under the chat box rather than
            // inside its text.
            ClearChatImages();
            if (panelWelcomeMessage != null)
            {
                panelWelcomeMessage.Visible = true;
            }
            // InitializeWelcomeMessage is called after the welcome panel has been made visible
            // again.
            InitializeWelcomeMessage();
        }

        private void SendCustomerMessage()
        {
            // Null boxes, empty input and whitespace-only input send nothing.
            if (textBoxCustomerInput == null || string.IsNullOrWhiteSpace(textBoxCustomerInput.Text)) return;
            // The placeholder is real text in the box, so it has to be excluded separately or it
            // would be sent as a message.
            if (textBoxCustomerInput.Text == CustomerInputPlaceholder) return;

            // The trimmed text is what goes into the history, the display and the request.
            string userMessage = textBoxCustomerInput.Text.Trim();
            textBoxCustomerInput.Clear();
            // After sending, the placeholder and its grey colour are put back, so the box shows
            // the hint again.
            textBoxCustomerInput.Text = CustomerInputPlaceholder;
            textBoxCustomerInput.ForeColor = SystemColors.WindowFrame;

            if (panelWelcomeMessage != null && panelWelcomeMessage.Visible)
            {
                panelWelcomeMessage.Visible = false;
            }
            // Any image from an earlier reply is removed at every send.
            ClearChatImages();

            // The user's turn is added to _chatHistory before the request. The service call
            // receives both userMessage and a history that already ends with it.
            _chatHistory.Add(new ChatMessage(ChatMessageRole.User, userMessage));
            AppendChatMessage("您", userMessage, Color.FromArgb(0, 120, 215), false);

            // Input stays disabled until the finally block, so only one request is in flight at a
            // time. This keeps the thinking entry the last message when RemoveLastMessage runs.
            if (buttonSendMessage != null)
            {
                buttonSendMessage.Enabled = false;
            }
            if (textBoxCustomerInput != null)
            {
                textBoxCustomerInput.Enabled = false;
            }

            // A fixed placeholder reply, marked temporary, is shown while waiting. It is cut off
            // again whichever way the request ends.
            AppendChatMessage("AI助手", "正在思考中...", Color.FromArgb(100, 100, 100), true);

            var sendThread = new Thread(() =>
            {
                try
                {
                    // The blocking service call runs on this thread, so the window keeps
                    // responding while the reply is awaited.
                    string aiResponse = _tongYiQianWenService.SendMessage(userMessage, _chatHistory, null);
                    // Inside the delegate the thinking entry is removed before the reply is
                    // appended. In the other order RemoveLastMessage would cut off the reply
                    // instead.
                    Invoke(new MethodInvoker(() =>
                    {
                        RemoveLastMessage();
                        _chatHistory.Add(new ChatMessage(ChatMessageRole.Assistant, aiResponse));
                        AppendChatMessage("AI助手", aiResponse, Color.FromArgb(51, 51, 51), false);
                    }));
                }
                catch (Exception ex)
                {
                    // On failure the thinking entry is replaced with a red error line. Nothing is
                    // added to _chatHistory, so the user's turn stays there without an answer.
                    Invoke(new MethodInvoker(() =>
                    {
                        RemoveLastMessage();
                        AppendChatMessage("系统", "错误：" + ex.Message, Color.Red, false);
                    }));
                }
                finally
                {
                    // The finally block runs after either Invoke above, so the button and input
                    // are re-enabled after both success and failure.
                    Invoke(new MethodInvoker(() =>
                    {
                        if (buttonSendMessage != null)
                        {
                            buttonSendMessage.Enabled = true;
                        }
                        if (textBoxCustomerInput != null)
                        {
                            textBoxCustomerInput.Enabled = true;
                            if (string.IsNullOrWhiteSpace(textBoxCustomerInput.Text))
                            {
                                textBoxCustomerInput.Text = CustomerInputPlaceholder;
                                textBoxCustomerInput.ForeColor = SystemColors.WindowFrame;
                            }
                            textBoxCustomerInput.Focus();
                            // Mono raises no Enter when the box kept focus while disabled, so the placeholder is cleared here too.
                            TextBoxCustomerInput_Enter(textBoxCustomerInput, EventArgs.Empty);
                        }
                    }));
                }
            });
            sendThread.IsBackground = true;
            sendThread.Start();
        }

        /// <summary>
        /// Always goes through Invoke, so it can be called from the UI thread or a worker. On the
        /// UI thread Invoke simply runs the delegate directly.
        /// </summary>
        private void AppendChatMessage(string sender, string message, Color color, bool isTemporary = false)
        {
            if (richTextBoxChatMessages == null) return;

            Invoke(new MethodInvoker(() =>
            {
                // The caret is moved to the end with an empty selection, so the SelectionColor and
                // SelectionFont set next apply to the appended text.
                richTextBoxChatMessages.SelectionStart = richTextBoxChatMessages.TextLength;
                richTextBoxChatMessages.SelectionLength = 0;

                // 发送者和时间
                richTextBoxChatMessages.SelectionColor = color;
                richTextBoxChatMessages.SelectionFont = new Font("微软雅黑", 9F, FontStyle.Bold);
                // Each message is a bold header "[HH:mm:ss] sender：" followed by the body, for
                // example "[14:05:09] 您：".
                richTextBoxChatMessages.AppendText($"[{DateTime.Now:HH:mm:ss}] {sender}：\r\n");

                // 消息内容
                richTextBoxChatMessages.SelectionColor = Color.FromArgb(51, 51, 51);
                richTextBoxChatMessages.SelectionFont = new Font("微软雅黑", 9F, FontStyle.Regular);
                // Every message ends with a blank line. RemoveLastMessage uses that blank line as
                // the separator between messages.
                richTextBoxChatMessages.AppendText(message + "\r\n\r\n");

                richTextBoxChatMessages.SelectionStart = richTextBoxChatMessages.TextLength;
                richTextBoxChatMessages.ScrollToCaret();

                if (isTemporary)
                {
                    // For a temporary message, the Tag records the text length at the end of that
                    // message.
                    richTextBoxChatMessages.Tag = richTextBoxChatMessages.TextLength;
                }
            }));
        }

        /// <summary>
        /// Writes the header and body the same way as AppendChatMessage, then fetches the image on
        /// a separate thread. The image is shown in a PictureBox laid over or under the chat box,
        /// not embedded in the text.
        /// </summary>
        private void AppendChatMessageWithImage(string sender, string message, string imageUrl, Color color)
        {
            if (richTextBoxChatMessages == null || tabPageCustomerService == null) return;

            Invoke(new MethodInvoker(() =>
            {
                richTextBoxChatMessages.SelectionStart = richTextBoxChatMessages.TextLength;
                richTextBoxChatMessages.SelectionLength = 0;

                // 发送者和时间
                richTextBoxChatMessages.SelectionColor = color;
                richTextBoxChatMessages.SelectionFont = new Font("微软雅黑", 9F, FontStyle.Bold);
                richTextBoxChatMessages.AppendText($"[{DateTime.Now:HH:mm:ss}] {sender}：\r\n");

                // 消息内容
                richTextBoxChatMessages.SelectionColor = Color.FromArgb(51, 51, 51);
                richTextBoxChatMessages.SelectionFont = new Font("微软雅黑", 9F, FontStyle.Regular);
                richTextBoxChatMessages.AppendText(message + "\r\n\r\n");

                richTextBoxChatMessages.SelectionStart = richTextBoxChatMessages.TextLength;
                richTextBoxChatMessages.ScrollToCaret();

                // 后台下载图片
                var imageThread = new Thread(() =>
                {
                    try
                    {
                        Bitmap downloaded = DownloadImageFromUrl(imageUrl);
                        // A null result means DownloadImageFromUrl hit some failure. In that case
                        // a text line with the URL is appended instead of an image.
                        if (downloaded == null)
                        {
                            Invoke(new MethodInvoker(() =>
                            {
                                richTextBoxChatMessages.AppendText("[二维码图片下载失败，请访问：" + imageUrl + "]\r\n");
                            }));
                            return;
                        }

                        // 超过最大尺寸时按比例缩放
                        int maxWidth = 200;
                        int maxHeight = 200;
                        Bitmap finalImage = downloaded;
                        // Images larger than 200 on either side are scaled to fit, keeping the
                        // aspect ratio. For example, 400x300 gives a scale of min(0.5, 0.667) =
                        // 0.5 and a size of 200x150. Smaller images are never enlarged.
                        if (downloaded.Width > maxWidth || downloaded.Height > maxHeight)
                        {
                            double scale = Math.Min((double)maxWidth / downloaded.Width, (double)maxHeight / downloaded.Height);
                            int newWidth = (int)(downloaded.Width * scale);
                            int newHeight = (int)(downloaded.Height * scale);
                            // The Bitmap constructor that takes a size makes a resized copy. The
                            // downloaded original is then disposed because only the copy is used.
                            finalImage = new Bitmap(downloaded, newWidth, newHeight);
                            downloaded.Dispose();
                        }

                        Invoke(new MethodInvoker(() =>
                        {
                            try
                            {
                                // Ticks are appended to the name so that images added one after
                                // another get distinct names.
                                var pictureBox = new PictureBox
                                {
                                    Name = "ChatImage_" + DateTime.Now.Ticks,
                                    SizeMode = PictureBoxSizeMode.Zoom,
                                    Image = finalImage,
                                    Size = new Size(finalImage.Width, finalImage.Height),
                                    BorderStyle = BorderStyle.None,
                                    BackColor = Color.White
                                };

                                // 默认放在聊天框下方居中，空间不够时放在聊天框内
                                int x = richTextBoxChatMessages.Left + (richTextBoxChatMessages.Width - finalImage.Width) / 2;
                                int y = richTextBoxChatMessages.Bottom + 5;
                                // If the image would end below the fixed limit of 340, it moves
                                // inside the chat box, 80 pixels below its top. It is raised
                                // further if it would pass 10 pixels above the bottom. For
                                // example, Top 50, Bottom 300 and height 200 give 305, then 130,
                                // then 90.
                                if (y + finalImage.Height > 340)
                                {
                                    x = richTextBoxChatMessages.Left + (richTextBoxChatMessages.Width - finalImage.Width) / 2;
                                    y = richTextBoxChatMessages.Top + 80;
                                    if (y + finalImage.Height > richTextBoxChatMessages.Bottom - 10)
                                    {
                                        y = richTextBoxChatMessages.Bottom - finalImage.Height - 10;
                                    }
                                }
                                pictureBox.Location = new Point(x, y);
                                // Setting Parent already adds the box to the tab's Controls. The
                                // Contains check below only adds it when that has not happened.
                                pictureBox.Parent = tabPageCustomerService;
                                pictureBox.Visible = true;

                                try
                                {
                                    if (!tabPageCustomerService.Controls.Contains(pictureBox))
                                    {
                                        tabPageCustomerService.Controls.Add(pictureBox);
                                    }
                                    // After these steps the box is at the front of the z-order
                                    // through BringToFront, so it is drawn over the chat box. If
                                    // the index change throws, the catch still brings it to the
                                    // front.
                                    int lastIndex = tabPageCustomerService.Controls.Count - 1;
                                    tabPageCustomerService.Controls.SetChildIndex(pictureBox, lastIndex);
                                    pictureBox.BringToFront();
                                }
                                catch
                                {
                                    pictureBox.BringToFront();
                                }

                                // ClearChatImages finds and removes the box by this tag.
                                pictureBox.Tag = "ChatImage";

                                // 强制刷新显示
                                pictureBox.Invalidate();
                                pictureBox.Update();
                                pictureBox.Refresh();
                                tabPageCustomerService.Invalidate();
                                tabPageCustomerService.Update();
                                tabPageCustomerService.Refresh();
                                // DoEvents processes the queued paint messages before the delegate
                                // returns, so the image appears at once.
                                Application.DoEvents();

                                pictureBox.Visible = true;
                                pictureBox.Show();
                            }
                            catch (Exception ex)
                            {
                                // If building or placing the box fails, a line with the error and
                                // the URL is appended, and the scaled bitmap is disposed.
                                richTextBoxChatMessages.AppendText("[二维码图片显示失败：" + ex.Message + "，请访问：" + imageUrl + "]\r\n");
                                finalImage.Dispose();
                            }
                        }));
                    }
                    catch (Exception ex)
                    {
                        // Errors outside the UI step, for example while scaling, are reported the
                        // same way with the URL.
                        Invoke(new MethodInvoker(() =>
                        {
                            richTextBoxChatMessages.AppendText("[图片加载失败：" + ex.Message + "，请访问：" + imageUrl + "]\r\n");
                        }));
                    }
                });
                imageThread.IsBackground = true;
                imageThread.Start();
            }));
        }

        /// <summary>
        /// Downloads the whole response into memory with WebClient and decodes it as a bitmap.
        /// </summary>
        private Bitmap DownloadImageFromUrl(string imageUrl)
        {
            try
            {
                using (var webClient = new WebClient())
                using (var stream = new MemoryStream(webClient.DownloadData(imageUrl)))
                using (var image = new Bitmap(stream))
                {
                    // 复制一份，使图片不依赖已关闭的流
                    return new Bitmap(image);
                }
            }
            catch
            {
                // Every failure returns null: network errors, a bad URL, or data that cannot be
                // decoded as an image.
                return null;
            }
        }

        /// <summary>
        /// Encodes the bitmap as PNG and wraps its bytes as lowercase hex in an RTF picture group,
        /// with the width and height given in pixels. For example, a 2x3 image gives "\picw2\pich3
        /// " followed by two hex digits per PNG byte.
        /// </summary>
        private string CreateImageRTF(Bitmap image)
        {
            try
            {
                byte[] imageBytes;
                using (var stream = new MemoryStream())
                {
                    image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    imageBytes = stream.ToArray();
                }
                // BitConverter.ToString separates the byte pairs with dashes, and Replace removes
                // them to give one continuous hex run.
                string hex = BitConverter.ToString(imageBytes).Replace("-", "").ToLower();
                return "{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fnil\\fcharset134 微软雅黑;}}\\viewkind4\\uc1\\pard{\\pict\\pngblip\\picw"
                    + image.Width + "\\pich" + image.Height + " " + hex + "}\\par}";
            }
            catch
            {
                // If encoding fails, an empty string is returned instead of RTF.
                return "";
            }
        }

        private void RemoveLastMessage()
        {
            if (richTextBoxChatMessages == null) return;

            string text = richTextBoxChatMessages.Text.Replace("\r\n", "\n");
            // AppendChatMessage ends every message, the last one included, with a blank line; line
            // ends are made "\n" first, as Text may report them so. The text is cut after the blank
            // line before the last message, and left unchanged when none is found.
            int lastIndex = text.TrimEnd('\n').LastIndexOf("\n\n");
            // Example: the text "A:\nhi\n\nB:\nthinking\n\n" trims to end at "thinking". The last
            // "\n\n" is then at index 5, so the first 7 characters, "A:\nhi\n\n", are kept. With
            // only one message there is no "\n\n" and nothing changes.
            if (lastIndex >= 0)
            {
                richTextBoxChatMessages.Text = text.Substring(0, lastIndex + 2);
                // The caret and scroll position are moved to the new end, so the next message is
                // appended and shown there.
                richTextBoxChatMessages.SelectionStart = richTextBoxChatMessages.TextLength;
                richTextBoxChatMessages.ScrollToCaret();
            }
        }

        /// <summary>
        /// Creates the residue label, a hidden details list with check boxes, and a red delete
        /// button, all at fixed positions on the home tab. They are added to the tab only when it
        /// exists.
        /// </summary>
        private void InitializeResidueListView()
        {
            // 调整检测结果框位置和大小，使其更显眼
            if (textBox1 != null)
            {
                // The result box is moved and resized at fixed coordinates on the home tab.
                textBox1.Location = new Point(28, 255);
                textBox1.Size = new Size(367, 129); // 调整大小，高度相对更大
            }

            // 创建残留项列表标签
            labelResidues = new Label
            {
                Text = "检测到的残留项：",
                Font = new Font("微软雅黑", 9F, FontStyle.Bold),
                Location = new Point(28, 340),
                Size = new Size(200, 20),
                Visible = false
            };
            if (tabPageHome != null)
            {
                tabPageHome.Controls.Add(labelResidues);
            }

            // 创建残留项列表（隐藏，数据在弹出窗口中显示）
            listViewResidues = new ListView
            {
                Location = new Point(28, 365),
                Size = new Size(367, 120),
                View = View.Details,
                CheckBoxes = true,
                FullRowSelect = true,
                GridLines = true,
                Font = new Font("微软雅黑", 9F),
                Visible = false, // 隐藏列表，数据在弹出窗口中显示
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };
            // The list has two columns: the residue type and the path or name.
            listViewResidues.Columns.Add("类型", 100);
            listViewResidues.Columns.Add("路径/名称", 400);
            if (tabPageHome != null)
            {
                tabPageHome.Controls.Add(listViewResidues);
            }

            // 创建删除按钮
            btnDeleteSelected = new Button
            {
                Text = "删除选中项",
                Location = new Point(28, 490),
                Size = new Size(100, 30),
                Font = new Font("微软雅黑", 9F),
                Visible = false,
                BackColor = Color.FromArgb(220, 53, 69),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Anchor = AnchorStyles.Top | AnchorStyles.Left
            };
            btnDeleteSelected.FlatAppearance.BorderSize = 0;
            // The button opens BtnDeleteSelected_Click. That dialog reads _currentResidues, not
            // the rows of this list.
            btnDeleteSelected.Click += BtnDeleteSelected_Click;
            if (tabPageHome != null)
            {
                tabPageHome.Controls.Add(btnDeleteSelected);
            }
        }

        /// <summary>
        /// Fills the hidden list from the given residues, with each row ticked and its Tag holding
        /// the residue's DeleteAction string. It then shows the list, its label and the delete
        /// button.
        /// </summary>
        private void UpdateResidueListView(List<ResidueItem> residues)
        {
            if (listViewResidues == null) return;

            // Existing rows are cleared first, so repeated calls replace the contents rather than
            // appending.
            listViewResidues.Items.Clear();
            foreach (var residue in residues)
            {
                var item = new ListViewItem(residue.Type);
                item.SubItems.Add(residue.Path);
                item.Checked = true; // 默认全选
                item.Tag = residue.DeleteAction; // 存储删除操作信息
                listViewResidues.Items.Add(item);
            }

            // 调整列宽
            if (listViewResidues.Columns.Count >= 2)
            {
                listViewResidues.Columns[0].Width = 100;
                // The path column gets the list width minus 120, so a 367-pixel list gives 247.
                listViewResidues.Columns[1].Width = listViewResidues.Width - 120;
            }

            // 显示列表和删除按钮
            listViewResidues.Visible = true;
            if (labelResidues != null)
            {
                labelResidues.Visible = true;
            }
            if (btnDeleteSelected != null)
            {
                btnDeleteSelected.Visible = true;
            }
        }

        /// <summary>
        /// Takes the residues found by ResidueDetectionForm as _currentResidues and opens the delete
        /// dialog. The list object itself is kept, so the items deleted there are removed from the
        /// caller's residues too. The home tab's list stays hidden, as InitializeResidueListView
        /// means it to.
        /// </summary>
        internal void DeleteResidues(List<ResidueItem> residues)
        {
            _currentResidues = residues;
            // The handler is called directly with this form as the sender. It works only from
            // _currentResidues.
            BtnDeleteSelected_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// Builds a new modal dialog on each call, listing _currentResidues with check boxes, and
        /// deletes the ticked items when confirmed.
        /// </summary>
        private void BtnDeleteSelected_Click(object sender, EventArgs e)
        {
            // With no residues, only an information message is shown.
            if (_currentResidues == null || _currentResidues.Count == 0)
            {
                MessageBox.Show("没有可删除的残留项，请先执行检测", "提示",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // 创建删除对话框
            var deleteDialog = new Form
            {
                Text = "选择要删除的残留项",
                Size = new Size(700, 500),
                StartPosition = FormStartPosition.CenterParent,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MaximizeBox = false,
                MinimizeBox = false
            };

            // 创建复选框列表
            var checkedListBox = new CheckedListBox
            {
                Dock = DockStyle.Fill,
                CheckOnClick = true,
                Font = new Font("微软雅黑", 9F)
            };

            // 添加所有残留项
            foreach (var residue in _currentResidues)
            {
                // Each entry reads "[Type] Path", plus " - Details" when details exist. Entries
                // are added in list order, so a checked index equals the residue's index in
                // _currentResidues, which the confirm handler relies on.
                string displayText = $"[{residue.Type}] {residue.Path}";
                if (!string.IsNullOrEmpty(residue.Details))
                {
                    displayText += $" - {residue.Details}";
                }
                // Every entry starts ticked.
                checkedListBox.Items.Add(displayText, true); // 默认全选
            }

            // 创建按钮面板
            var buttonPanel = new Panel
            {
                Dock = DockStyle.Bottom,
                // The buttons anchor to the panel's width when added, so it starts at the dialog's.
                Width = deleteDialog.ClientSize.Width,
                Height = 50,
                Padding = new Padding(10)
            };

            var btnSelectAll = new Button
            {
                Text = "全选",
                Size = new Size(80, 30),
                Location = new Point(10, 10)
            };
            btnSelectAll.Click += (s, args) =>
            {
                for (int i = 0; i < checkedListBox.Items.Count; i++)
                {
                    checkedListBox.SetItemChecked(i, true);
                }
            };

            var btnSelectNone = new Button
            {
                Text = "全不选",
                Size = new Size(80, 30),
                Location = new Point(100, 10)
            };
            btnSelectNone.Click += (s, args) =>
            {
                for (int i = 0; i < checkedListBox.Items.Count; i++)
                {
                    checkedListBox.SetItemChecked(i, false);
                }
            };

            var btnConfirmDelete = new Button
            {
                Text = "删除选中项",
                Size = new Size(100, 30),
                Location = new Point(deleteDialog.Width - 120, 10),
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                BackColor = Color.FromArgb(220, 53, 69),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat
            };
            btnConfirmDelete.FlatAppearance.BorderSize = 0;

            var btnCancel = new Button
            {
                Text = "取消",
                Size = new Size(80, 30),
                Location = new Point(deleteDialog.Width - 210, 10),
                Anchor = AnchorStyles.Top | AnchorStyles.Right
            };

            buttonPanel.Controls.Add(btnSelectAll);
            buttonPanel.Controls.Add(btnSelectNone);
            buttonPanel.Controls.Add(btnConfirmDelete);
            buttonPanel.Controls.Add(btnCancel);

            // The Fill list is added before the Bottom panel. WinForms docks the later-added
            // control first, so the panel takes its 50 pixels at the bottom and the list fills the
            // rest instead of being covered.
            deleteDialog.Controls.Add(checkedListBox);
            deleteDialog.Controls.Add(buttonPanel);

            // 确认删除
            btnConfirmDelete.Click += (s, args) =>
            {
                var selectedCount = checkedListBox.CheckedIndices.Count;
                // Nothing ticked shows a hint and keeps the dialog open.
                if (selectedCount == 0)
                {
                    MessageBox.Show("请至少选择一项要删除", "提示",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                var result = MessageBox.Show(
                    $"确定要删除选中的 {selectedCount} 项吗？此操作不可恢复！",
                    "确认删除",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning);

                // Declining the warning leaves the dialog open with the ticks unchanged.
                if (result != DialogResult.Yes) return;

                int successCount = 0;
                int failCount = 0;
                List<ResidueItem> deletedItems = new List<ResidueItem>();

                // 记录删除日志
                LogMessage("");
                LogMessage($"===== {DateTime.Now:yyyy-MM-dd HH:mm:ss} 开始删除残留项 =====");

                // _currentResidues is not changed during this loop, so every checked index still
                // points at the residue it was shown for.
                foreach (int index in checkedListBox.CheckedIndices)
                {
                    // An index outside the list is skipped and counted neither as a success nor as
                    // a failure.
                    if (index >= 0 && index < _currentResidues.Count)
                    {
                        var residue = _currentResidues[index];
                        try
                        {
                            // DeleteAction is read as TYPE|PATH. Only the first '|' splits, so
                            // a PATH such as 'LocalMachine|SOFTWARE\X' reaches the helper whole.
                            string[] actionInfo = residue.DeleteAction.Split(new[] { '|' }, 2);
                            // An action without '|' is skipped without being counted. A known type
                            // with an unknown prefix leaves deleted false and is logged as a
                            // failure.
                            if (actionInfo.Length >= 2)
                            {
                                string actionType = actionInfo[0];
                                string actionPath = actionInfo[1];

                                bool deleted = false;

                                if (actionType == "REGISTRY")
                                {
                                    deleted = DeleteRegistryResidue(actionPath);
                                }
                                else if (actionType == "FILE")
                                {
                                    deleted = DeleteFileResidue(actionPath);
                                }
                                else if (actionType == "SERVICE")
                                {
                                    deleted = DeleteServiceResidue(actionPath);
                                }
                                else if (actionType == "PROCESS")
                                {
                                    deleted = DeleteProcessResidue(actionPath);
                                }
                                else if (actionType == "UNINSTALL")
                                {
                                    deleted = DeleteUninstallResidue(actionPath);
                                }

                                // Only items whose helper returned true are collected for removal.
                                // Failed items stay in _currentResidues, so they can be retried.
                                if (deleted)
                                {
                                    successCount++;
                                    deletedItems.Add(residue);
                                    LogMessage($"[{DateTime.Now:HH:mm:ss}] ✓ 已删除: [{residue.Type}] {actionPath}");
                                }
                                else
                                {
                                    failCount++;
                                    LogMessage($"[{DateTime.Now:HH:mm:ss}] ✗ 删除失败: [{residue.Type}] {actionPath}");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception from a helper counts as a failure and is logged with
                            // the residue's Path rather than the action path.
                            failCount++;
                            LogMessage($"[{DateTime.Now:HH:mm:ss}] ✗ 删除错误: {ex.Message} - {residue.Path}");
                        }
                    }
                }

                // 移除已删除的项
                foreach (var item in deletedItems)
                {
                    // Removal happens after the loop. Removing inside it would shift the list so
                    // later checked indices would hit the wrong residues.
                    _currentResidues.Remove(item);
                }

                LogMessage($"===== {DateTime.Now:yyyy-MM-dd HH:mm:ss} 删除完成 =====");
                LogMessage($"成功: {successCount} 项，失败: {failCount} 项");
                LogMessage("");

                // 更新删除按钮文本
                if (btnDeleteSelected != null)
                {
                    // The button shows the number of residues left, for example "删除残留项 (3 项)". It
                    // is hidden once none remain.
                    btnDeleteSelected.Text = _currentResidues.Count > 0 ? $"删除残留项 ({_currentResidues.Count} 项)" : "删除残留项";
                    if (_currentResidues.Count == 0)
                    {
                        btnDeleteSelected.Visible = false;
                    }
                }

                // The dialog is closed before the summary, so the result box appears after the
                // dialog is gone.
                deleteDialog.DialogResult = DialogResult.OK;
                deleteDialog.Close();

                MessageBox.Show($"删除完成！\n成功: {successCount} 项\n失败: {failCount} 项", "删除结果",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            };

            btnCancel.Click += (s, args) =>
            {
                deleteDialog.DialogResult = DialogResult.Cancel;
                deleteDialog.Close();
            };

            // ShowDialog blocks until the dialog is closed by one of its buttons or its close box.
            deleteDialog.ShowDialog(this);
        }

        // 删除残留项辅助方法
        private bool DeleteRegistryResidue(string keyPath)
        {
            try
            {
                // Splitting on every '|' means a path with another '|' gives more than two parts.
                // Such a path returns false without a log line.
                string[] parts = keyPath.Split('|');
                if (parts.Length == 2)
                {
                    // Enum.Parse is case-sensitive here. An unknown hive name throws, which is
                    // caught, logged and returns false.
                    RegistryHive hive = (RegistryHive)Enum.Parse(typeof(RegistryHive), parts[0]);
                    string subKeyPath = parts[1];
                    // The base key is always opened in the 64-bit registry view, whatever the
                    // bitness of the process.
                    using (RegistryKey regKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
                    {
                        // Passing false means a missing subkey does not throw, so a key that is
                        // already gone also returns true.
                        regKey.DeleteSubKeyTree(subKeyPath, false);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessage($"[{DateTime.Now:HH:mm:ss}] 删除注册表项失败: {keyPath} - {ex.Message}");
            }
            return false;
        }

        private bool DeleteFileResidue(string path)
        {
            try
            {
                // Directories are deleted recursively with their contents. Errors such as access
                // denied or a file in use are logged and give false.
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                    return true;
                }
                else if (File.Exists(path))
                {
                    File.Delete(path);
                    return true;
                }
                // A path that is already gone, such as a folder inside one deleted before it,
                // counts as deleted, as a missing registry key does.
                return true;
            }
            catch (Exception ex)
            {
                LogMessage($"[{DateTime.Now:HH:mm:ss}] 删除文件/目录失败: {path} - {ex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Stops the service if it is not already stopped, waiting up to 10 seconds, then removes
        /// it by running sc.exe delete.
        /// </summary>
        private bool DeleteServiceResidue(string serviceName)
        {
            try
            {
                var serviceController = new System.ServiceProcess.ServiceController(serviceName);

                // 如果服务正在运行，先停止
                if (serviceController.Status != System.ServiceProcess.ServiceControllerStatus.Stopped)
                {
                    serviceController.Stop();
                    // If the service is not stopped within 10 seconds, WaitForStatus throws. The
                    // catch then logs it and returns false without running sc.exe.
                    serviceController.WaitForStatus(
                        System.ServiceProcess.ServiceControllerStatus.Stopped,
                        TimeSpan.FromSeconds(10));
                }

                // 服务名不能含引号，避免拼接到命令行参数中
                if (serviceName.IndexOf('"') >= 0)
                {
                    LogMessage($"[{DateTime.Now:HH:mm:ss}] 删除服务失败: {serviceName} - 服务名无效");
                    return false;
                }

                // 删除服务（需要管理员权限）
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
                psi.FileName = "sc.exe";
                // For a service named Foo, the arguments are: delete "Foo".
                psi.Arguments = $"delete \"{serviceName}\"";
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.CreateNoWindow = true;

                using (System.Diagnostics.Process proc = System.Diagnostics.Process.Start(psi))
                {
                    // The process is waited for before its redirected output is read and the exit
                    // code checked.
                    proc.WaitForExit();
                    string output = proc.StandardOutput.ReadToEnd();
                    // An exit code of 0 counts as success. So does output containing the English
                    // "does not exist" message, which treats an already-missing service as
                    // deleted.
                    if (proc.ExitCode == 0 || output.Contains("The specified service does not exist"))
                    {
                        return true;
                    }
                    else
                    {
                        LogMessage($"[{DateTime.Now:HH:mm:ss}] 删除服务失败 (sc.exe): {serviceName} - {output}");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessage($"[{DateTime.Now:HH:mm:ss}] 删除服务失败: {serviceName} - {ex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Ends the process with the given PID.
        /// </summary>
        private bool DeleteProcessResidue(string pid)
        {
            try
            {
                // A non-numeric pid throws FormatException, and a pid with no running process
                // makes GetProcessById throw. Both are logged and return false.
                using (var process = System.Diagnostics.Process.GetProcessById(int.Parse(pid)))
                {
                    process.Kill();
                    // True is returned once Kill succeeds, whether or not the process has exited
                    // within the 5000 ms wait.
                    process.WaitForExit(5000);
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogMessage($"[{DateTime.Now:HH:mm:ss}] 结束进程失败: {pid} - {ex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Removes an uninstall entry, written as Hive|SubKey like a registry residue.
        /// </summary>
        private bool DeleteUninstallResidue(string keyPath)
        {
            // Uninstall entries use the same Hive|SubKey format and the same rules as
            // DeleteRegistryResidue, including true for a key that is already missing.
            return DeleteRegistryResidue(keyPath);
        }

    }
}
