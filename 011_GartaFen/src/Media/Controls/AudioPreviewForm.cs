using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GartaFen.Core.Interfaces;
using GartaFen.EditorLib;

namespace GartaFen.Media.Controls
{
    public class AudioPreviewForm : GradientForm
        {
        private Audio _audio;
        private IContainer components;
        private Button _uiStop;
        private Button _uiPause;
        private Button _uiPlay;
        private Label _uiAudioName;

        public AudioPreviewForm()
            {
            InitializeComponent();
            }

        public Audio Audio
            {
            get
                {
                return _audio;
                }
            set
                {
                _audio = value;
                // Setting null throws here, because the clip's file name is read before anything
                // else.
                _uiAudioName.Text = Path.GetFileName(_audio.Datafile.GetAbsolutePath(_audio));
                _audio.Finished -= Finished;    // Ensure we don't get added 2X.
                _audio.Finished += Finished;
                }
            }

        /// <summary>
        /// When playback ends, this takes the same path as the Stop button, so the buttons return
        /// to the stopped state.
        /// </summary>
        private void Finished(object sender, EventArgs e)
            {
            Button_Stop(this, EventArgs.Empty);
            }

        /// <summary>
        /// Each handler enables only the buttons whose actions make sense in the new state.
        /// </summary>
        private void Button_Play(object sender, EventArgs e)
            {
            _uiPlay.Enabled = false;
            _uiPause.Enabled = true;
            _uiStop.Enabled = true;
            _audio.Play();
            }

        private void Button_Pause(object sender, EventArgs e)
            {
            _uiPlay.Enabled = true;
            _uiPause.Enabled = false;
            _uiStop.Enabled = true;
            _audio.Pause();
            }

        private void Button_Stop(object sender, EventArgs e)
            {
            _uiPlay.Enabled = true;
            _uiPause.Enabled = false;
            _uiStop.Enabled = false;
            _audio.Stop();
            }

        private void AudioPreviewForm_FormClosing(object sender, FormClosingEventArgs e)
            {
            Button_Stop(this, EventArgs.Empty);
            // Detaching here keeps the clip from calling Button_Stop on this form after it closes.
            _audio.Finished -= Finished;
            }

        /// <summary>
        /// Runs when the form is first shown, so Audio must be set before Show; otherwise
        /// Button_Play calls Play on a null _audio.
        /// </summary>
        private void AudioPreviewForm_Load(object sender, EventArgs e)
            {
            Button_Play(sender, e);
            }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
            {
            if (disposing && (components != null))
                {
                components.Dispose();
                }
            base.Dispose(disposing);
            }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
            {
            this._uiAudioName = new System.Windows.Forms.Label();
            this._uiPause = new System.Windows.Forms.Button();
            this._uiPlay = new System.Windows.Forms.Button();
            this._uiStop = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _uiAudioName
            // 
            this._uiAudioName.AutoEllipsis = true;
            this._uiAudioName.BackColor = System.Drawing.Color.Transparent;
            this._uiAudioName.Dock = System.Windows.Forms.DockStyle.Fill;
            this._uiAudioName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._uiAudioName.Location = new System.Drawing.Point(66, 0);
            this._uiAudioName.Name = "_uiAudioName";
            this._uiAudioName.Size = new System.Drawing.Size(187, 22);
            this._uiAudioName.TabIndex = 2;
            this._uiAudioName.Text = "<audioname>";
            this._uiAudioName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _uiPause
            // 
            this._uiPause.Dock = System.Windows.Forms.DockStyle.Left;
            this._uiPause.Image = global::GartaFen.Basic.Properties.Resources.pause;
            this._uiPause.Location = new System.Drawing.Point(22, 0);
            this._uiPause.Name = "_uiPause";
            this._uiPause.Size = new System.Drawing.Size(22, 22);
            this._uiPause.TabIndex = 1;
            this._uiPause.UseVisualStyleBackColor = true;
            this._uiPause.Click += new System.EventHandler(this.Button_Pause);
            // 
            // _uiPlay
            // 
            this._uiPlay.Dock = System.Windows.Forms.DockStyle.Left;
            this._uiPlay.Image = global::GartaFen.Basic.Properties.Resources.play;
            this._uiPlay.Location = new System.Drawing.Point(44, 0);
            this._uiPlay.Name = "_uiPlay";
            this._uiPlay.Size = new System.Drawing.Size(22, 22);
            this._uiPlay.TabIndex = 1;
            this._uiPlay.UseVisualStyleBackColor = true;
            this._uiPlay.Click += new System.EventHandler(this.Button_Play);
            // 
            // _uiStop
            // 
            this._uiStop.Dock = System.Windows.Forms.DockStyle.Left;
            this._uiStop.Image = global::GartaFen.Basic.Properties.Resources.stop;
            this._uiStop.Location = new System.Drawing.Point(0, 0);
            this._uiStop.Name = "_uiStop";
            this._uiStop.Size = new System.Drawing.Size(22, 22);
            this._uiStop.TabIndex = 0;
            this._uiStop.UseVisualStyleBackColor = true;
            this._uiStop.Click += new System.EventHandler(this.Button_Stop);
            // 
            // AudioPreviewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(253, 22);
            this.Controls.Add(this._uiAudioName);
            this.Controls.Add(this._uiPlay);
            this.Controls.Add(this._uiPause);
            this.Controls.Add(this._uiStop);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AudioPreviewForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Audio Preview";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AudioPreviewForm_FormClosing);
            this.Load += new System.EventHandler(this.AudioPreviewForm_Load);
            this.ResumeLayout(false);
        }
        #endregion
        }
    }
