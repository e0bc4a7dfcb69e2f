// mainmypagecentera, mainmypagecenterb 共用: App 交给这些页面的内容
function showBusinessLikeMsg(value) { cuiShow('showBusinessLikeMsg', value); }
function showHiddenBigImg(value) { cuiShow('showHiddenBigImg', value); }
function showMainMyPageCenterAMsg(value) { cuiShow('showMainMyPageCenterAMsg', value); }
function showMainMyPageCenterBMsg(value) { cuiShow('showMainMyPageCenterBMsg', value); }
function showMaterialLikeMsg(value) { cuiShow('showMaterialLikeMsg', value); }
