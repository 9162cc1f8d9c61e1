/*
 * Declares a disposable store of string settings read and written by key, with sorted-list and
 * section views.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace TalvaRel
{
    public interface ISettings : IDisposable
    {
        string this[string key] { get; set; }


        SortedList List { get; set; }


        Settings.SectionCollection Sections { get; set; }


        string Get(string key);


        bool Set(string key, string value);
    }
}
