// mainmineaccount, mainmineaccountc 共用: App 交给这些页面的内容
function showHiddenBigImg(value) { cuiShow('showHiddenBigImg', value); }
function showMainMineAccountMsg(value) { cuiShow('showMainMineAccountMsg', value); }
