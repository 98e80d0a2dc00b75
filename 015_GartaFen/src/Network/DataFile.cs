/*
 * Wraps content received by a network request as a local file and hands it to a media object. Only
 * file-based media are supported; the text-lookup and state-conversion overrides always report
 * nothing. SaveDataTo checks that the media type matches the received format. setFile then places
 * the content beside the media's current data file under a prefixed name and points the media at
 * it. DeleteFile removes the received file if it is still at its original path.
 */
using System;
using System.IO;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.State;

namespace GartaFen.Network
{
    class DataFile : InData
    {
        string _filepath = "";

        public DataFile(string filepath, ReceiveFormat format)
        {
            _filepath = filepath;

            _format = format;
            // For html, the constructor argument is also kept as the response text, and setFile
            // later writes that string into the page file instead of moving a file.
            if (format == ReceiveFormat.html)
            {
                _sResponse = filepath;
            }
        }

        override public string FindTextNamed(string name)
        {
            return ("");
        }

        override public bool ConvertDataTo(StateGroup group)
        {
            return (false);
        }

        override public bool ConvertDataTo(StateList list)
        {
            return (false);
        }

        override public bool SaveDataTo(BaseScriptObject media)
        {
            // finding the relative path is ultra fiddly
            if (media is IFileBased)
            {
                // Returns true only when type and format match: Audio with audio, Image with
                // image, Video or FlashMovie with flash, WebPage with html; a file-based mismatch
                // is logged, and anything not file-based returns false silently.
                if ((media is GartaFen.Media.Audio) && (_format == ReceiveFormat.audio))
                {
                    setFile((IFileBased)media, _filepath);
                    return (true);
                }
                else if ((media is GartaFen.Media.Image) && (_format == ReceiveFormat.image))
                {
                    setFile((IFileBased)media, _filepath);
                    return (true);
                }
                else if ((media is GartaFen.Media.Flash.Video) || (media is GartaFen.Media.Flash.FlashMovie))
                {
                    if (_format == ReceiveFormat.flash)
                    {
                        setFile((IFileBased)media, _filepath);
                        return (true);
                    }
                }
                else if (media is GartaFen.Media.Html.WebPage)
                {
                    if (_format == ReceiveFormat.html)
                    {
                        setFile((IFileBased)media, _filepath);
                        return (true);
                    }
                }
                Tracer.Error("You can not set a file of type: " + _format + " to object of type: " + media.GetType());
                return (false);
            }
            return (false);
        }

        private void setFile(IFileBased media, string filename)
        {
            // The target goes in the same directory as the media's current data file.
            string fullpath = System.IO.Path.GetDirectoryName(media.Datafile.GetAbsolutePath(media));

            // The prefix is added only when missing, so repeated downloads reuse one name: pic.jpg
            // gains the prefix once, and the next download into the same object keeps that name
            // instead of stacking a second prefix.
            if(media.Datafile.ToString().StartsWith(HttpRequestObject.DownloadPrefix))
            {
                fullpath = System.IO.Path.Combine(fullpath, (string)media.Datafile);
            }
            else
            {
                fullpath = System.IO.Path.Combine(fullpath, HttpRequestObject.DownloadPrefix + (string)media.Datafile);
            }

            // An old copy is removed first because File.Move throws when the destination exists; a
            // failed delete is logged and the write is still attempted.
            if (System.IO.File.Exists(fullpath))
            {
                try
                {
                    System.IO.File.Delete(fullpath);
                }
                catch (Exception ex)
                {
                    Tracer.Error("Can't delete file because: " + ex);
                }
            }
            try
            {
                if(media is GartaFen.Media.Html.WebPage)
                {
                    System.IO.StreamWriter sw = System.IO.File.CreateText(fullpath);
                    sw.Write(filename);
                    sw.Flush();
                    sw.Close();
                }
                else
                {
                    // Move relocates the received file, so after success _filepath no longer
                    // exists and DeleteFile finds nothing to remove.
                    System.IO.File.Move(filename, fullpath);
                }
                // Only the bare file name is stored on the media, not the full path.
                media.Datafile = (RequiredFile)System.IO.Path.GetFileName(fullpath);
            }
            catch (Exception ex)
            {
                Tracer.Error("Can't write downloaded content to file because: " + ex);
            }
        }

        public void DeleteFile()
        {
            // A missing file is skipped, and delete errors are logged rather than thrown.
            if (File.Exists(_filepath))
            {
                try
                {
                    File.Delete(_filepath);
                }
                catch (Exception e)
                {
                    Tracer.Error("Could not delete file: " + _filepath + " because: " + e);
                }
            }
        }
    }
}
