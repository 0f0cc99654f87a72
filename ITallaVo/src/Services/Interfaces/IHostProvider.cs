/*
 * Exposes the current Version and User, and accepts a CompteBancaire through
 * ModifierSoldeCompteBancaire, which returns nothing.
 */
using ITallaVo.Model;
using System;

namespace ITallaVo.Services.Interfaces
{
    public interface IHostProvider
    {
        Version CurrentVersion();
        User CurrentUser();
        void ModifierSoldeCompteBancaire(CompteBancaire cpte);
    }
}
